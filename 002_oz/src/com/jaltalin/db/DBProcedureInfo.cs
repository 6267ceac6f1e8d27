/*
 * Describes a stored procedure or function by its name, kind code, return type code and an ordered
 * list of ProcedureParamInfo, and carries it over an OZDataStream through ITransportable. Write
 * emits name, type, return type, parameter count and then each parameter, and Read consumes that
 * same order and replaces the list. DamoType and each parameter's Sequence are not in the stream,
 * so after Read every parameter's Sequence is 0 and DamoType keeps its prior value. The constants
 * give the procedure-kind and direction codes, and ParamInfo repeats the direction codes under
 * short names.
 */
using System.Collections;
using oz.framework.cp.io;
using oz.util;

namespace com.jaltalin.db
{
    public class DBProcedureInfo : ITransportable
    {
        // procedure kinds
        public const int TYPE_PROCEDURE = 1;
        public const int TYPE_FUNCTION = 2;
        /// <summary>
        /// Aliases with the same values as TYPE_PROCEDURE and TYPE_FUNCTION.
        /// </summary>
        public const int PROCEDURE_TYPE = TYPE_PROCEDURE;
        public const int FUNCTION_TYPE = TYPE_FUNCTION;

        // parameter directions (as ProcedureParamInfo.Direction)
        public const int PARAM_IN = 1;
        public const int PARAM_IN_OUT = 2;
        public const int PARAM_OUT = 3;
        public const int PARAM_RETURN = 4;

        // sequence given to parameters read without overload numbers
        public const int COLUMN_ELEMENT = 1;

        // D'Amo function kinds
        public const int DAMO_IN = 0;
        public const int DAMO_OUT = 1;

        /// <summary>
        /// Direction codes under their short names.
        /// </summary>
        public sealed class ParamInfo
        {
            public const int IN = PARAM_IN;
            public const int INOUT = PARAM_IN_OUT;
            public const int OUT = PARAM_OUT;
            public const int RETURNVALUE = PARAM_RETURN;

            /// <summary>
            /// Private constructor: the class only carries constants and cannot be instantiated.
            /// </summary>
            private ParamInfo()
            {
            }
        }

        private string m_procedureName;
        private int m_returnType;
        /// <summary>
        /// Declared as IList but always assigned an ArrayList, by the constructor and by Read,
        /// which the cast in GetParamList depends on.
        /// </summary>
        private IList paramList;
        private int m_damoType;
        /// <summary>
        /// Starts as 1, the TYPE_PROCEDURE code, until set or read.
        /// </summary>
        private int m_procedureType = 1;

        public DBProcedureInfo()
        {
            paramList = new ArrayList();
        }

        public string Name
        {
            get { return m_procedureName; }
            set { m_procedureName = value; }
        }

        public int Type
        {
            get { return m_procedureType; }
            set { m_procedureType = value; }
        }

        /// <summary>
        /// Return type code; it travels in the stream right after Type.
        /// </summary>
        public int ReturynType
        {
            get { return m_returnType; }
            set { m_returnType = value; }
        }

        public int DamoType
        {
            get { return m_damoType; }
            set { m_damoType = value; }
        }

        /// <summary>
        /// Appends, so parameters keep the order of these calls, and that order is what Write
        /// emits.
        /// </summary>
        public void AddParam(string name, int type, string typeName, int direction, int sequence)
        {
            paramList.Add(new ProcedureParamInfo(name, type, typeName, direction, sequence));
        }

        /// <summary>
        /// Returns the live list, not a copy; adding or removing through it changes this object.
        /// </summary>
        public ArrayList GetParamList()
        {
            return (ArrayList)paramList;
        }

        /// <summary>
        /// Field order must match Write exactly. A new list replaces the old one, so parameters
        /// added earlier through AddParam are discarded.
        /// </summary>
        void ITransportable.Read(OZDataStream input)
        {
            Name = input.ReadString();
            Type = input.ReadInt();
            ReturynType = input.ReadInt();
            int count = input.ReadInt();
            paramList = new ArrayList();
            for (int i = 0; i < count; i++)
            {
                // Uses the parameterless constructor, so Sequence stays 0 because the stream does
                // not carry it.
                ITransportable param = new ProcedureParamInfo();
                param.Read(input);
                paramList.Add((ProcedureParamInfo)param);
            }
        }

        /// <summary>
        /// Each list element is cast to ITransportable in the loop, so the list must hold only
        /// ProcedureParamInfo objects.
        /// </summary>
        void ITransportable.Write(OZDataStream output)
        {
            output.WriteString(Name);
            output.WriteInt(Type);
            output.WriteInt(ReturynType);
            output.WriteInt(paramList.Count);
            foreach (ITransportable param in paramList)
            {
                param.Write(output);
            }
        }

        /// <summary>
        /// One parameter: name, numeric type code, type name, direction code and sequence number.
        /// </summary>
        public class ProcedureParamInfo : ITransportable
        {
            private string paramName;
            private int paramType;
            private string paramTypeName;
            private int m_direction;
            private int m_sequence;

            public ProcedureParamInfo()
            {
            }

            public ProcedureParamInfo(string name, int type, string typeName, int direction, int sequence)
            {
                paramName = name;
                paramType = type;
                paramTypeName = typeName;
                m_direction = direction;
                m_sequence = sequence;
            }

            public string ParamName
            {
                get { return paramName; }
                set { paramName = value; }
            }

            public int ParamType
            {
                get { return paramType; }
                set { paramType = value; }
            }

            public string ParamTypeName
            {
                get { return paramTypeName; }
                set { paramTypeName = value; }
            }

            public int Direction
            {
                get { return m_direction; }
                set { m_direction = value; }
            }

            public int Sequence
            {
                get { return m_sequence; }
                set { m_sequence = value; }
            }

            /// <summary>
            /// Reads name, type, type name and direction in that order; Sequence is left unchanged.
            /// </summary>
            void ITransportable.Read(OZDataStream input)
            {
                ParamName = input.ReadString();
                ParamType = input.ReadInt();
                ParamTypeName = input.ReadString();
                Direction = input.ReadInt();
            }

            /// <summary>
            /// Writes the same four fields in the order Read expects; Sequence is not written.
            /// </summary>
            void ITransportable.Write(OZDataStream output)
            {
                output.WriteString(ParamName);
                output.WriteInt(paramType);
                output.WriteString(ParamTypeName);
                output.WriteInt(Direction);
            }
        }
    }
}
