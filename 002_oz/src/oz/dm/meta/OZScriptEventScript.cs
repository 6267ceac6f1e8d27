/*
 * Holds one script event's code and settings and registers the event with the module's script
 * module once it is attached to its data component. The attribute setter reads the event id, the
 * multi flag and the name. The Parent setter stores the owner, copies the multi data set's group
 * name, then registers the event. The code arrives in pieces through AddString and becomes visible
 * only after CompleteText, while SetText replaces it directly.
 */
using System;
using System.Runtime.Remoting;

using oz.dm;
using oz.util;
using oz.framework.log;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.framework.repositoryex.adapter;
using ClassID = oz.dm.meta.OZClassID;
using ISbHandler = oz.dm.meta.ICDATAHoldable;

namespace oz.dm.meta
{
	/// <summary>
	/// Summary description for OZScriptEventScript.
	/// </summary>
	internal class OZScriptEventScript : OZComponent, ISbHandler
	{
		private EventID _eventTime;
		private string _code;
		private bool _multi;
		private bool _execute;
		private string _multiGroupName;
		private string _eventName;
		private OZComponent _data;

		public OZScriptEventScript() : base()
		{
		}

		#region public member

		public EventID EventTime
		{
			get{ return _eventTime; }
			set{ _eventTime = value; }
		}

		public string Code
		{
			get{ return _code; }
		}

		public bool Multi
		{
			get{ return _multi; }
			set{ _multi = value; }
		}

		public bool Execute
		{
			get{ return _execute; }
			set{ _execute = value; }
		}

		public string GroupName
		{
			get{ return _multiGroupName; }
			set{ _multiGroupName = value; }
		}

		public string EventName
		{
			get{ return _eventName; }
		}

		internal override OZAttributeList Attribute
		{
			set
			{
				base.Attribute = value;
				_eventTime		= (EventID)OZString.ParseInt(value["EVENTID"]);
                // Any casing of "True" turns the flag on; every other value, including a missing
                // one, turns it off.
                _multi			= OZString.EqualsIgnoreCase(Boolean.TrueString, value["ISMULTI"]);
				_eventName		= value["NAME"];
			}
		}

		internal override OZDataModule DataModule
		{
			// Delegates to the parent, so Parent must be set first.
			get{ return _data.DataModule; }
		}

		internal override OZComponent Parent
		{
			get{ return _data; }
			set
			{
                _data = value;
                
                if (_data is OZRDBMultiDataSet || _data is OZProcedureDataSet)
                {
                    OZRDBMultiDataSet ds = value as OZRDBMultiDataSet;
                    this.GroupName = ds.GroupName;
                }

				// Registration happens on every assignment of Parent, using the newly assigned
				// component.
				_data.DataModule.ScriptModule.RegisterEvent(this, _data);
			}
		}

		internal override ClassID ClassID
		{
			get{ return ClassID.C_SCRIPT_EVENT_CODE; }
		}
		#endregion

		#region ISbHandler member
        public void AddString(string value)
        {
            _textBuilder.Append(value);
        }
        
        public void CompleteText()
        {
            // Takes a snapshot of everything appended so far. The builder is not cleared, so a
            // later AddString followed by CompleteText yields the accumulated text.
            _code = _textBuilder.ToString();
        }
        
        public string GetText()
        {
            return _code;
        }

		public void SetText(String text)
		{
			_code = text;
		}

        private System.Text.StringBuilder _textBuilder = new System.Text.StringBuilder();
		#endregion
	}
}
