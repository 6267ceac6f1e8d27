/*
 * Reply to OZRepositoryRequestUserDesc. The message code chooses the body: GET_USER_DESCRIPTION
 * carries one string, and UPDATE_USER_DESCRIPTION carries nothing.
 */
using oz.framework.cp.io;
using oz.util;

using VALNOLIN.Base;


namespace oz.framework.cp.message.repository
{
	[DenyObfuscation]
	internal sealed class OZRepositoryResponseUserDesc : OZMessage
	{
		private string		m_description	  = null;


		internal string Description { get {return m_description;} set { m_description = value; } }


        /// <summary>
        /// Other message codes fall through without writing anything and without throwing.
        /// </summary>
        internal override void WriteInternal(OZDataStream @out)
        {

            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.UPDATE_USER_DESCRIPTION:
                    break;

                case OZRepositoryMessage.GET_USER_DESCRIPTION:
                    @out.WriteString(m_description);
                    break;
            }

        }

        /// <summary>
        /// Only GET_USER_DESCRIPTION reads a body, which mirrors WriteInternal. For any other code,
        /// m_description is left as it is.
        /// </summary>
        internal override void ReadInternal(OZDataStream @in)
        {
            switch ((OZRepositoryMessage)MessageCode)
            {
                case OZRepositoryMessage.GET_USER_DESCRIPTION:
                    m_description = @in.ReadString();
                    break;
            }
        }
		
	}
}
