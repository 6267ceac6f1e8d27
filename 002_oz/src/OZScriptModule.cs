/*
 * Collects a data module's script events, joins them into one script for a script engine, and runs
 * single events on request. Each event is stored under a key made from its event id and a target
 * name, and child modules are merged in. Compile installs the logger, the constant tables and the
 * builtin creator as engine globals before the code is set. Compile must run before
 * ExecuteScriptEvent. A compile error is kept and is rethrown when a registered event is requested
 * later. Grouped datasets run the group host's event around a member's own event. Execute flags,
 * cleared by ResetExecuteFlags, stop a multi-group event from running again.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using valnolin.dm;
using oz.dm;
using valnolin.dm.meta;
using oz.dm.meta;
using oz.framework.db;
using valnolin.framework.log;
using oz.framework.log;
using valnolin.script.js;
using oz.script.js;
using valnolin.util;
using oz.util;
using valnolin.script.js.builtin;
using oz.script.js.builtin;
using System.Runtime.InteropServices;
using OZScriptEngine = oz.script.js.OZJScriptEngine;
using OZScriptEvent = oz.dm.meta.OZScriptEventScript;
using OZScriptValidator = OZJsSecurityValidator;
using EventResultEvaluator = OZServer.JScript.ClientQuery;

internal class OZScriptModule : OZComponent
{
    #region Constant, Variable

    private static readonly OZLog _log = OZLogManager.GetLogger("Script");

    private OZScriptEngine _engine;
    private OZBuiltinObjectCreator _builtinCreator;
    /// <summary>
    /// Ordered dictionary keyed by makeKey, so the compiled script lists events in registration
    /// order.
    /// </summary>
    private IDictionary _events;
    /// <summary>
    /// Raw value returned by the last engine run, reset to null at the start of each
    /// ExecuteScriptEvent.
    /// </summary>
    private object _eventResult;
    /// <summary>
    /// Set just before a script runs, so a script that reads ExecuteEventID sees its own event
    /// time.
    /// </summary>
    private int _executeEventID;
    private OZDataModule _dataModule;
    private OZScriptLog _scriptLogger;
    private TextWriter _logWriter;
    /// <summary>
    /// Set by a failed Compile and checked at the start of every ExecuteScriptEvent.
    /// </summary>
    private OZScriptException _compileError;

    internal OZBuiltinObjectCreator BuiltinObjectCreator { get { return _builtinCreator; } }

    internal override OZDataModule DataModule { get { return _dataModule; } }

    public OZScriptModule(OZDataModule dataModule)
    {
        _events = new OZOrderedDictionary();
        _dataModule = dataModule;

        _scriptLogger = new OZScriptLog(_log);

    }

    internal void SetLogWriter(TextWriter writer)
    {
        _scriptLogger.Writer = writer;
    }

    internal TextWriter LogWriter
    {
        get { return _logWriter; }
        set { _logWriter = value; }
    }

    #endregion

    #region Script Object

    /// <summary>
    /// Static wrappers shared by every module; each exposes a type to scripts, and Compile adds
    /// each one to the engine under its global name.
    /// </summary>
    private static oz.script.js.OZJSWrapper _serverTypeConst = new oz.script.js.OZJSWrapper(null, typeof(OZServerType));

    private static oz.script.js.OZJSWrapper _fetchTypeConst = new oz.script.js.OZJSWrapper(null, typeof(oz.dm.BindingType));

    private static oz.script.js.OZJSWrapper _clientDMTypeConst = new oz.script.js.OZJSWrapper(null, typeof(oz.dm.DataModuleType));

    private static oz.script.js.OZJSWrapper _serverDMTypeConst = new oz.script.js.OZJSWrapper(null, typeof(ServerDataModuleType));

    private static oz.script.js.OZJSWrapper _builtInObjectConst = new oz.script.js.OZJSWrapper(null, typeof(oz.script.js.OZJSBuiltInObjectConst));

    private static oz.script.js.OZJSWrapper _dataFieldTypeConst = new oz.script.js.OZJSWrapper(null, typeof(oz.framework.db.DataType));

    private static oz.script.js.OZJSWrapper _fetchUnitConst = new oz.script.js.OZJSWrapper(null, typeof(FetchUnit));

    private static oz.script.js.OZJSWrapper _searchOptionConst = new oz.script.js.OZJSWrapper(null, typeof(oz.framework.repositoryex.SearchOptions));

    private static oz.script.js.OZJSWrapper _recipientTypeConst = new oz.script.js.OZJSWrapper(null, typeof(oz.framework.mail.RecipientType));

    private static oz.script.js.OZJSWrapper _procedureDirectionConst = new oz.script.js.OZJSWrapper(null, typeof(oz.dm.meta.OZProcedureParameter.ProcedureDirection));

    private static oz.script.js.OZJSWrapper _procedureTypeConst = new oz.script.js.OZJSWrapper(null, typeof(oz.dm.meta.OZProcedureDataSet.ProcedureTypeConst));

    private static oz.script.js.OZJSWrapper _resultSetConst = new oz.script.js.OZJSWrapper(null, typeof(oz.script.js.OZJSResultSet.OZJSResultSetConst));

    #endregion

    #region Build Function

    /// <summary>
    /// Parallel to BuiltinFunctionMarkers: the function at index i is prepended only when some
    /// event's code contains marker i, for example code that says "new OZProcedureParameter" pulls
    /// in the empty OZProcedureParameter function.
    /// </summary>
    public static readonly string[] BuiltinFunctions = new string[] { "function OZProcedureParameter() { }" };
    public static readonly string[] BuiltinFunctionMarkers = new string[] { "new OZProcedureParameter" };

    /// <summary>
    /// For a key present in both modules where the child event is a "Function" block, the child
    /// code is appended to this module's event. Any other child event adds or replaces the entry
    /// under its key.
    /// </summary>
    internal void Merge(OZScriptModule child)
    {
        foreach (DictionaryEntry entry in child._events)
        {
            var childValue = entry.Value as OZScriptEvent;
            if (this._events.Contains(entry.Key) && "Function" == childValue.Name)
                ((OZScriptEvent) this._events[entry.Key]).AddString(childValue.Code);
            else
                this._events[entry.Key] = entry.Value;
        }
    }

    /// <summary>
    /// Builds a new engine on every call, so globals and code from an earlier compile are not
    /// carried over.
    /// </summary>
    public void Compile()
    {
        try
        {
            // add native object
            _engine = new OZScriptEngine();
            _engine.AddGlobalItem(string.Empty, new OZJSWrapper(this._scriptLogger));
            _engine.AddGlobalItem("OZServerTypeConst", _serverTypeConst);
            _engine.AddGlobalItem("ODIFetchTypeConst", _fetchTypeConst);
            _engine.AddGlobalItem("ODIClientDMTypeConst", _clientDMTypeConst);
            _engine.AddGlobalItem("ODIServerDMTypeConst", _serverDMTypeConst);
            _engine.AddGlobalItem("ODIFetchUnitConst", _fetchUnitConst);
            _engine.AddGlobalItem("OZBuiltInObject", _builtInObjectConst);
            _engine.AddGlobalItem("DataFieldTypeConst", _dataFieldTypeConst);
            _engine.AddGlobalItem("SearchOptionConst", _searchOptionConst);
            _engine.AddGlobalItem("RecipientTypeConst", _recipientTypeConst);
            _engine.AddGlobalItem("ProcedureDirectionConst", _procedureDirectionConst);
            _engine.AddGlobalItem("ProcedureTypeConst", _procedureTypeConst);
            _engine.AddGlobalItem("OZJSResultSetConst", _resultSetConst);

            // The creator is bound to this engine, so a script's SetGlobal call adds its object to
            // the same engine that runs it.
            _builtinCreator = new OZBuiltinObjectCreator(_engine);
            _engine.AddGlobalItem("OZCreator", new OZJSWrapper(_builtinCreator, typeof(OZBuiltinObjectCreator)));

            StringBuilder builtinCode = new StringBuilder(8192);
            StringBuilder code = new StringBuilder(8192);

            int count = BuiltinFunctions.Length;
            bool[] use = new bool[count];
            int i;
            // A single pass both detects builtin markers and builds the event code.
            foreach (OZScriptEvent evt in _events.Values)
            {
                for (i = 0; i < count; i++)
                {
                    if (!use[i] && evt.Code.IndexOf(BuiltinFunctionMarkers[i]) >= 0)
                        use[i] = true;
                }

                // A non-Functions event whose code contains no "function " text is wrapped in a
                // one-parameter function named after the event. Example: for an event named OnX
                // with body "return true;", the output is "function OnX(This) {\nreturn true;\n}".
                // Code that has "function " anywhere, even inside a string, is appended as
                // written.
                if (EventID.Functions != evt.EventTime && evt.Code.IndexOf("function ") < 0)
                {
                    code.Append("function ");
                    code.Append(evt.EventName);
                    code.Append("(This) {\n");
                    code.Append(evt.Code);
                    code.Append("\n}");
                }
                else
                {
                    code.Append(evt.Code);
                }
            }

            for (i = 0; i < count; i++)
            {
                if (use[i])
                    builtinCode.Append(BuiltinFunctions[i]);
            }

            // Builtin functions come first, separated from the event code by a newline.
            _engine.ScriptCode = builtinCode.ToString() + "\n" + code.ToString();
        }
        catch (COMException ce)
        {
            // Kept: an event that runs later fails with this error.
            _compileError = new OZScriptException(_engine.Exception, _engine.LineNumber, _engine.CharPosition, ce);
            // The engine's error text, line and character position are read into the kept
            // exception.
            throw _compileError;
        }
        catch (Exception e)
        {
            _compileError = new OZScriptException(e.Message);
            throw _compileError;
        }
    }

    /// <summary>
    /// Runs only after a compile; builtin objects are released while their engine still exists.
    /// </summary>
    override public void Dispose()
    {
        if (_engine != null)
        {
            _builtinCreator.Release();
            _builtinCreator = null;
            _engine.Release();
            _engine = null;
        }
    }

    /// <summary>
    /// Example: an EventID with value 5 and target "DS1" gives "5_DS1"; RegisterEvent and the
    /// lookups must build keys the same way.
    /// </summary>
    public string makeKey(EventID id, string target)
    {
        return ((int)id) + "_" + target;
    }

    #endregion

    #region Handle Event

    /// <summary>
    /// Values are copied to an array before the flags are cleared so that the dictionary is not
    /// enumerated while it is changed.
    /// </summary>
    public void ResetExecuteFlags()
    {
        if (_events != null)
        {
            int len = _events.Count;
            OZScriptEvent[] childs = new OZScriptEvent[len];
            _events.Values.CopyTo(childs, 0);
            for (int i = 0; i < len; i++)
            {
                childs[i].Execute = false;
            }
        }
    }

    /// <summary>
    /// Returns false when there are no events, when no event is registered for the key, or when the
    /// event is a Function block; otherwise the result of the evaluator for this id.
    /// </summary>
    public bool ExecuteScriptEvent(EventID id, string targetName, object targetObject)
    {
        // The scripts did not compile: a registered event reports that error.
        if (_compileError != null && _events != null && _events.Contains(makeKey(id, targetName)))
            throw _compileError;
        try
        {
            if (_events == null || _events.Count == 0) return false;

            int len = _events.Count;

            _eventResult = null;
            OZScriptEvent evt = (OZScriptEvent)_events[makeKey(id, targetName)];
            // When a member dataset has no event of its own, each unrun multi event at this time
            // for its group is run through recursion under the group-name key, the key
            // RegisterEvent gives multi events, against the group host. The call then returns
            // false.
            if (evt == null)
            {
                if (targetObject is OZRDBMultiDataSet || targetObject is OZProcedureDataSet)
                {
                    OZScriptEvent[] childs = new OZScriptEvent[len];
                    _events.Values.CopyTo(childs, 0);
                    for (int i = 0; i < len; i++)
                    {
                        if (!OZString.IsNullOrEmpty(childs[i].GroupName)
                            && childs[i].Multi && !childs[i].Execute
                            && childs[i].EventTime == id
                            && childs[i].GroupName.Equals(((OZRDBMultiDataSet)targetObject).GroupName))
                        {
                            // execute none multi group script
                            ExecuteScriptEvent(id, childs[i].GroupName, ((OZRDBMultiDataSet)targetObject).Group.HostDataSet);
                            // change target object
                            targetObject = new oz.script.js.wrapper.OZDBDataSet((OZRDBMultiDataSet)targetObject);
                        }
                    }
                }
            }

            if (evt == null) return false;

            // Function blocks only supply code to the script and are never run as events.
            if ("Function" == evt.Name) return false;
                    
            // set current dataset is DBDataSet              
            if (!OZString.IsNullOrEmpty(evt.GroupName) && !evt.Multi)
            {
                if (targetObject is OZRDBMultiDataSet || targetObject is OZProcedureDataSet)
                {
                    if (evt.EventTime == EventID.OnSetInitialize || evt.EventTime == EventID.OnSetPreBind)
                    {
                        ExecuteScriptEvent(id, evt.GroupName, ((OZRDBMultiDataSet)targetObject).Group.HostDataSet);
                        // change target object
                        targetObject = new oz.script.js.wrapper.OZDBDataSet((OZRDBMultiDataSet)targetObject);
                    }
                }
                else if (targetObject is OZRDBMultiDataSet)
                {                
                    ExecuteScriptEvent(id, evt.GroupName, ((OZRDBMultiDataSet)targetObject).Group.HostDataSet);
                    // change target object
                    targetObject = new oz.script.js.wrapper.OZDBDataSet((OZRDBMultiDataSet)targetObject);
                }
            }
            
            // A multi event that has run once returns true until ResetExecuteFlags clears its
            // flag.
            if (!OZString.IsNullOrEmpty(evt.GroupName) && evt.Multi && evt.Execute)
                return true;

            evt.Execute = true;

            // The target is wrapped so the script receives it as its single parameter.
            object[] args = new object[] { new OZJSWrapper(targetObject) };

            _executeEventID = (int)evt.EventTime;

            // The event text is validated before running; a validator exception reaches the
            // general catch and is rewrapped.
            OZScriptValidator.Validate(evt.GetText());
            _eventResult = _engine.Run(evt.Name, args);

            if (!OZString.IsNullOrEmpty(evt.GroupName) && !evt.Multi)
            {
                if (targetObject is OZRDBMultiDataSet || targetObject is OZProcedureDataSet)
                {
                    // After post-bind or finalize, the host's group event runs only after the last
                    // member. Example: in a group of three datasets, the one at Index 2 triggers
                    // it, since 2 + 1 == 3.
                    if (evt.EventTime == EventID.OnSetPostBind || evt.EventTime == EventID.OnSetFinalize)
                    {
                        OZRDBMultiDataSet dset = (OZRDBMultiDataSet)targetObject;
                        if (dset.Group.DataSets.Count == dset.Index + 1)
                        {
                            ExecuteScriptEvent(id, evt.GroupName, ((OZRDBMultiDataSet)targetObject).Group.HostDataSet);
                            // change target object
                            targetObject = new oz.script.js.wrapper.OZDBDataSet((OZRDBMultiDataSet)targetObject);
                        }
                    }
                }
            }

            return EventResultEvaluator.Evaluate(id, _eventResult);
        }
        catch (COMException ce)
        {
            // Engine errors carry the engine's error text and position.
            throw new OZScriptException(_engine.Exception, _engine.LineNumber, _engine.CharPosition, ce);
        }
        catch (Exception e)
        {
            // For TR_OnExecute the engine's error description is appended to the message; other
            // ids append the inner exception's message when there is one.
            if (id == EventID.TR_OnExecute)
                throw new OZScriptException(e.Message + _engine.Exception.bstrDescription);
            throw new OZScriptException(e.Message + (e.InnerException != null ? e.InnerException.Message : string.Empty));
        }
    }

    public object EventResult { get { return _eventResult; } }

    #endregion

    #region OZComponent

    /// <summary>
    /// Multi events are keyed by group name and others by the parent's name; a later event with the
    /// same key replaces the earlier one.
    /// </summary>
    public void RegisterEvent(OZScriptEvent evt, OZComponent parent)
    {
        if (evt.Multi)
            _events[makeKey(evt.EventTime, evt.GroupName)] = evt;
        else
            _events[makeKey(evt.EventTime, parent.Name)] = evt;
    }

    public override string Name
    {
        get { return "OZScriptModule"; }
    }

    /// <summary>
    /// The setter ignores its value, so the parent is the data module given to the constructor.
    /// </summary>
    internal override OZComponent Parent
    {
        get { return _dataModule; }
        set
        {
        }
    }

    internal override OZClassID ClassID
    {
        get { return OZClassID.ScriptModule; }
    }

    #endregion

    #region Property

    public int ExecuteEventID { get { return _executeEventID; } }

    #endregion
}
