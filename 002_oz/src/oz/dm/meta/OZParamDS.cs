using System;
using System.Data;

using oz.util;
using oz.framework.errorcode;
using oz.dm.meta;
using OZErrDesc = zikZ;
using OZParamReader = oz.dm.mid.reader.SingleRowDataReader;

namespace oz.dm.meta
{
    /// <summary>
    /// User parameter 의 값을 가져오기 위한 데이터셋이다.
    /// OZParamDS의 파라미터 스키마는 이미 정의된 상태이다.
    /// DataField 는 파라미터명을 이름으로 하되, 값을 계산하여 구한다.
    /// 
    /// 파라미터를 여러개 가지고 있는 경우 파라미터를 가져올 수 없으면 에러를 보고한다.
    /// </summary>
	sealed class OZParamDS : OZDataSet
    {
        const string OZParam		= "OZParam";

        string nullMark = string.Empty;

        internal override oz.util.OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;

                // Parameter values equal to this mark are turned into null by Execute.
                this.nullMark = (string)value["NULLMARK"];
            }
        }

        public OZParamDS()
        {

        }

        public override string Name
        {
            get
            {
                return OZParam;
            }
        }

        /// <summary>
        /// IDataReader 를 획득한다.
        /// 
        /// 모든 OZParamField 들의 Value 값이 설정된다.
        /// </summary>
        public override IDataReader GetDataReader()
        {
            // Execute fills every field's Value first, and the reader is built over those same
            // fields.
            Execute();
            return new OZParamReader( DataFields );
        }

        public void Execute()
        {
            string param = string.Empty;
            foreach (OZBasicDataField datafield in this.DataFields)
            {
                // A value that is absent or not a string counts as missing. It aborts the whole
                // load with a bind exception after logging.
                param = this.DataModule.Parameters[datafield.FieldName] as string;

                if (null == param)
                {
                    string message = "Cannot find user parameter value of " + datafield.FieldName;
                    log.Error(OZErrDesc.CreateMessage(
                        OZErrorCode.MDUL_DM_GENERAL_NO_PARAM_VALUE
                        , this.DataModule.ODIFileName
                        , this.Name
                        , message));

                    throw oz.framework.policy.SecureLevelFactory.GetOZBindException(
                        OZErrorCode.MDUL_DM_GENERAL_NO_PARAM_VALUE
                        , Name, message);
                }

                // Ordinal, case-sensitive comparison against the configured mark.
                if ( string.Equals( this.nullMark, param ) )
                    param = null;

                // Fields are filled in order, so earlier fields keep their values if a later one
                // throws.
                datafield.Value = param;
            }
        }

        internal override OZClassID ClassID
        {
            get
            {
                return OZClassID.ParamDS;
            }
        }
    }
}
