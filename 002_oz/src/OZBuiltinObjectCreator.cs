/*
 * Lets scripts in the engine create builtin objects and publish them as named globals. The script
 * module's Compile registers an instance of this class as the global OZCreator, and the attributed
 * methods are what scripts call. GetBuiltInObject records each object it makes so that Release can
 * free them when the owning module is disposed. SetGlobal adds an object both to the local table
 * and to the engine. Objects created through GetInstance are not recorded and are not released
 * here.
 */
using System;
using System.Collections;

using valnolin.framework.log;
using oz.framework.log;
using valnolin.script.js;
using oz.script.js;
using valnolin.script.js.builtin;
using oz.script.js.builtin;
using valnolin.util;
using oz.util;
using OZScriptEngine = oz.script.js.OZJScriptEngine;

[JScriptMember]
class OZBuiltinObjectCreator
{
    private static OZLog _log = OZLogManager.GetLogger("JScript");

    private OZScriptEngine _engine;
    private Hashtable _globals;
    private IList _builtins;

    internal OZBuiltinObjectCreator(OZScriptEngine engine)
    {
        _engine = engine;
        _globals = new Hashtable();
        _builtins = new ArrayList();
    }

    [JScriptMethod("GetInstance")]
    internal object GetInstance(string className)
    {
        try
        {
            // Type.GetType resolves a plain name only within the calling assembly and mscorlib, so
            // other types need an assembly-qualified name; an unresolved name gives null and is
            // rejected like any other non-builtin type.
            Type cls = Type.GetType(className);
            if (cls == null || !typeof(IBuiltinObject).IsAssignableFrom(cls))
                throw new OZScriptException("Not a builtin object type; " + className);
            return Activator.CreateInstance(cls);
        }
        catch (Exception e)
        {
            // Every failure, including the rejection just above, is rethrown as a new script
            // exception that keeps only the message.
            throw new OZScriptException(e.Message);
        }
    }

    [JScriptMethod("GetBuiltInObject")]
    internal object GetBuiltInObject(string type)
    {
        IBuiltinObject result = null;
        // Tags match case-sensitively; an unknown, null or empty tag is logged and raised as a
        // COMException.
        switch (type)
        {
            case "OZDBConnection":
                result = new oz.script.js.builtin.db.OZJSConnection();
                break;
            case "OZRepository":
                result = new oz.script.js.builtin.repository.OZRepositoryAPI();
                break;
            case "OZBinary":
                result = new oz.script.js.builtin.common.OZBinary();
                break;
            case "OZMail":
                result = new oz.script.js.builtin.common.OZMail();
                break;
            case "OZJSON":
                result = new oz.script.js.builtin.db.OZJSON();
                break;
            default:
                String msg = "Unknown builtin object tag name; " + (OZString.IsNullOrEmpty(type) ? "null" : type);
                _log.Error(msg);
                throw new System.Runtime.InteropServices.COMException(msg);
        }

        // Recorded so that Release frees the object when the module is disposed.
        if (result != null)
            this._builtins.Add(result);

        return result;
    }

    [JScriptMethod("SetGlobal")]
    internal void SetGlobal(object @object, string name)
    {
        // An instance can be published only once, since ContainsValue compares objects rather than
        // names; a second name for the same object or a non-builtin value throws.
        if (@object is IBuiltinObject && !_globals.ContainsValue(@object))
        {
            _globals[name] = @object;
            _engine.AddGlobalItem(name, @object);
            if (_log.IsDebugEnabled)
                _log.Debug("Registered global object; " + name);
        }
        else
        {
            throw new System.ArgumentException(name + " is not a builtin object or registered already.");
        }
    }

    internal void Release()
    {
        foreach (IBuiltinObject builtin in this._builtins)
        {
            builtin.Release();
        }
    }
}
