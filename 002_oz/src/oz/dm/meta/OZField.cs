/*
 * Models one column of a data set as an abstract component that keeps its name, data type,
 * parameter flag and current value. The column is configured from an attribute list, where NAME
 * falls back to FIELDNAME and TYPE carries the integer code of a DataType. Setting Parent both
 * records the owning data set and registers the column with it. FullName and DataModule are then
 * resolved through that data set. The typed getters, Type and IsNull throw a bind exception here,
 * so a subclass must override any of them it means to support. Write emits the class id followed
 * by a NAME/TYPE dictionary.
 */
using System;

using oz.framework.cp.io;
using oz.script.js;
using oz.framework.db;
using oz.framework.log;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.util;
using RawField = oz.dm.mid.RawField;

namespace oz.dm.meta
{
    /// <summary>
    /// <code>OZField</code> represents a database column.
    /// This class is abstract.
    /// </summary>    
    public abstract class OZField : OZComponent, ITransportable
    {
        public virtual object Value
        {
            [JScriptMethod ("GetValue")]
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        /// <summary>
        /// Packs Type, name, data type and parameter flag into a transport descriptor; since the
        /// base Type throws, this only succeeds on a subclass that overrides Type.
        /// </summary>
        internal virtual RawField GetRawField ()
        {
            RawField field = new RawField ();
            field.Set (Type, m_fieldName, m_fieldType, IsParameter);
            return field;
        }

        #region OZField implementation

        public override string Name
        {
            get
            {
                return FieldName;
            }
        }

        public string FullName
        {
            get
            {
                // Needs an assigned data set, because m_dataSet is dereferenced; for example, data
                // set "Orders" and field "ID" give "Orders.ID".
                return m_dataSet.Name + "." + FieldName;
            }
        }

        internal override OZComponent Parent
        {
            set
            {
                // The parent must be an OZDataSet: the as cast yields null otherwise, and the
                // AddField call on the next line then dereferences it.
                m_dataSet = value as OZDataSet;
                m_dataSet.AddField (this);
            }
            get
            {
                return m_dataSet;
            }
        }

        internal override OZDataModule DataModule
        {
            [JScriptMethod ("GetDataModule")]
            get
            {
                // Reached through the data set, so this also requires a data set to have been
                // assigned.
                return m_dataSet.DataModule;
            }
        }

        /// <summary>
        /// Stores the owning data set without calling AddField, unlike the Parent setter, so the
        /// data set does not learn of this field through this path.
        /// </summary>
        internal OZDataSet DataSet
        {
            set
            {
                m_dataSet = value;
            }
        }

        private OZLog log = OZLogManager.GetLogger ("Field");

        #endregion

        #region OZField implementation

        /// <summary>
        /// Gets or sets the field name. Field name corresponds to a database column name.
        /// </summary>    
        public string FieldName
        {
            [JScriptMethod ("GetFieldName")]
            get
            {
                return m_fieldName;
            }
            set
            {
                m_fieldName = value;
            }
        }

        /// <summary>
        /// Gets or sets the field data type. 
        /// </summary>    
        /// <value>    
        /// <para>
        /// Field can take any number of data types. 
        /// Possible types are <see cref="oz.framework.db.DataType"/>.
        /// </para>        
        /// </value>
        public DataType FieldType
        {
            get
            {
                return m_fieldType;
            }

            set
            {
                m_fieldType = value;
            }
        }

        /// <summary>
        /// Gets the field data type. 
        /// </summary>
        /// <returns>
        /// Any number of data types
        /// Possible return types are <see cref="oz.framework.db.DataType"/>.
        /// </returns>
        [JScriptMethod ("GetFieldType")]
        public string GetFieldType ()
        {
            // Casts the enum to its integer code and lets DataTypeConvert turn that code into a
            // type name string.
            return DataTypeConvert.ToTypeName ((int)m_fieldType);
        }

        public bool IsParametable
        {
            get
            {
                // Only the listed scalar, character and date/time types count as usable
                // parameters; every other DataType value falls to default and yields false.
                switch (FieldType)
                {
                    case DataType.BIT:
                    case DataType.TINYINT:
                    case DataType.BIGINT:
                    case DataType.CHAR:
                    case DataType.NUMERIC:
                    case DataType.DECIMAL:
                    case DataType.INTEGER:
                    case DataType.SMALLINT:
                    case DataType.FLOAT:
                    case DataType.REAL:
                    case DataType.DOUBLE:
                    case DataType.VARCHAR:
                    case DataType.DATE:
                    case DataType.TIME:
                    case DataType.TIMESTAMP:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsParameter
        {
            get
            {
                return m_isParameter;
            }
            set
            {
                m_isParameter = value;
            }
        }

        #endregion

        #region OZComponent implementation

        internal override oz.util.OZAttributeList Attribute
        {
            set
            {
                // The base setter runs first so the list is in place before this setter reads from
                // it and before Include writes INCLUDE back into Attribute.
                base.Attribute = value;

                // NAME takes priority; when it is absent, FIELDNAME is used and copied into NAME
                // so later NAME lookups find it. If both are missing, the name stays null.
                FieldName = value ["NAME"];
                if (FieldName == null)
                {
                    FieldName = value ["FIELDNAME"];
                    value["NAME"] = FieldName;
                }

                // TYPE holds the enum's integer code as text, the same form Write produces with
                // string.Concat((int)m_fieldType).
                FieldType = (DataType) OZString.ParseInt (value ["TYPE"]);

                string include = value ["INCLUDE"];
                // Include is assigned only when the attribute exists, so a missing INCLUDE leaves
                // the inherited value as it was.
                if (include != null)
                {
                    Include = include;
                }

                m_updateQuery = SQLCondition.Replace (value ["UPDATE_FIELD_QUERY"]);
            }
        }

        internal override string Include
        {
            set
            {
                base.Include = value;
                // Keeps the INCLUDE entry of the attribute list in step with the Include property
                // whenever it is set.
                Attribute ["INCLUDE"] = value;
            }
        }
        #endregion

        #region other implementaiont

        public virtual string GetString ()
        {
            // Each typed getter defaults to throwing a bind exception; a subclass must override a
            // getter for it to return a value.
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual DateTime GetDateTime ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual byte GetByte ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual short GetShort ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual int GetInt ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual long GetLong ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual float GetFloat ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual double GetDouble ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual bool GetBoolean ()
        {
            throw SecureLevelFactory.GetOZBindException ("not supported");
        }

        public virtual OZFieldType Type
        {
            get
            {
                // There is no base type code; GetRawField depends on a subclass overriding this
                // property.
                throw SecureLevelFactory.GetOZBindException ("not supported");
            }
        }

        public virtual bool IsNull
        {
            [JScriptMethod ("IsNull")]
            get
            {
                throw SecureLevelFactory.GetOZBindException ("not supported");
            }
        }

        public void Read (OZDataStream in_stream)
        {
        }

        public void Write (OZDataStream out_stream)
        {
            // The class id precedes the NAME/TYPE dictionary; the value and the parameter flag are
            // not part of the output.
            out_stream.WriteInt(ClassID);
            OZAttributeList attr = new OZAttributeList ();
            attr ["NAME"] = m_fieldName;
            // The type goes out as its integer code in text form; for example, a code of 4 is
            // written as "4".
            attr ["TYPE"] = string.Concat ((int)m_fieldType);
            OZDictionary.Write (attr, out_stream);
        }

        #endregion


        public bool IsCalculatedField
        {
            [JScriptMethod("IsCalculatedField")]
            get
            {
                // When the field is attached to a data set and the script module's current event
                // id is 4001, the call is rejected as if the function did not exist. Otherwise it
                // reports whether this instance is an OZCalculatedField.
                if (m_dataSet != null)
                {
                    if (DataModule.ScriptModule.ExecuteEventID == 4001)
                    {
                        throw new oz.framework.api.OZAPIException("Cannot find function IsCalculatedField");
                    }
                }
                return this is OZCalculatedField;
            }

        }




        public override string ToString ()
        {
            // The enum is formatted by name; for example, field ID of type INTEGER gives "Name :
            // ID Type : INTEGER".
            return string.Format ("Name : {0} Type : {1}", m_fieldName, m_fieldType);

        }




        private OZDataSet m_dataSet = null;
        private string m_fieldName = null;
        private DataType m_fieldType;
        private string m_updateQuery = null;
        /// <summary>
        /// Backs Value; it is protected, so subclasses can read and set it directly.
        /// </summary>
        protected object m_value;
        /// <summary>
        /// Backs IsParameter and is passed into the descriptor built by GetRawField.
        /// </summary>
        protected bool m_isParameter;

    }
}
