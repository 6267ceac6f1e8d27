/*
 * Wraps a user-supplied data-change handler object and forwards init, close, insert, update,
 * delete, commit and rollback calls to it. PrepareInitialization must run first. It creates the
 * object, from a design-time assembly file on a bare server or otherwise from the current domain.
 * It then either binds the object as IDelegate or caches the methods marked with the matching
 * attributes, and finally injects the shared logger. Each forwarding method tries the interface,
 * then the cached method, and otherwise only logs a warning. Invoke pushes a value into a member
 * marked with a given attribute.
 */
using System;
using System.Collections;
using System.Reflection;

using oz.util;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.framework.log;
using oz.framework.dac;
using oz.framework.block;
using oz.server;
using oz.udd;
using OZReflection = oz.dms.ReflectionUtility;
using OZTypeLoader = oz.server.AssemblyConfiguration;

namespace oz.dm.meta
{
    /// <summary>
    /// Summary description for OZDelegate.
    /// </summary>
    [DenyObfuscation]
    internal class OZDelegate
    {
        /// <summary>
        /// One logger shared by every wrapped handler; PrepareInitialization passes it on to the
        /// handler.
        /// </summary>
        private static readonly OZLog log = OZLogManager.GetLogger("Delegate");

        string m_delegateClass;
        string m_delegateLibrary;
        object m_delegateImpl;
        /// <summary>
        /// Non-null only when the handler implements IDelegate; in that case the method fields
        /// below stay null and are never consulted.
        /// </summary>
        IDelegate m_delegate;
        MethodInfo m_init;
        MethodInfo m_close;
        MethodInfo m_insert;
        MethodInfo m_update;
        MethodInfo m_delete;
        MethodInfo m_commit;
        MethodInfo m_rollback;

        internal object Implementation 
        { 
            get 
            { 
                return m_delegateImpl; 
            } 
        }

        internal OZDelegate(string delegateClass, string delegateLibrary)
        {
            m_delegateClass = delegateClass;
            m_delegateLibrary = delegateLibrary;

            m_init = m_close = m_insert = m_update = m_delete = m_commit = m_rollback = null;
        }

        internal void PrepareInitialization()
        {
            // The design-time library is tried only on a bare server with a library path. Both a
            // load failure, which is logged, and CreateInstance returning null for an unknown type
            // fall back to loading from the current domain.
            if (OZSystem.IsBareServer && !OZString.IsNullOrEmpty(m_delegateLibrary))
            {
                try
                {
                    var templateAssembly = Assembly.LoadFile(PathFinder.ReplaceOZHOME(m_delegateLibrary));
                    m_delegateImpl = templateAssembly.CreateInstance(m_delegateClass);

                    log.Debug("Success to load design time library");
                }
                catch (Exception ex)
                {
                    log.Error("Error loading design time assembly. ", ex);
                }
            }
            if (m_delegateImpl == null)
            {
                m_delegateImpl = OZTypeLoader.LoadFromCurrentDomain( m_delegateClass, new object[] { } );
            }

            m_delegate = m_delegateImpl as IDelegate;

            // Each lookup may leave its field null; a missing member is reported only when the
            // matching call is made.
            if (m_delegate == null)
            {
                OZReflection.GetAttribute(m_delegateImpl, typeof(InitAttribute), out m_init);
                OZReflection.GetAttribute(m_delegateImpl, typeof(CloseAttribute), out m_close);
                OZReflection.GetAttribute(m_delegateImpl, typeof(InsertAttribute), out m_insert);
                OZReflection.GetAttribute(m_delegateImpl, typeof(UpdateAttribute), out m_update);
                OZReflection.GetAttribute(m_delegateImpl, typeof(DeleteAttribute), out m_delete);
                OZReflection.GetAttribute(m_delegateImpl, typeof(CommitAttribute), out m_commit);
                OZReflection.GetAttribute(m_delegateImpl, typeof(RollbackAttribute), out m_rollback);
            }

            // The logger goes in through ILoggerRef, else through a method marked LoggerRef, else
            // through such a property; a handler with none of these gets no logger.
            if (m_delegateImpl is ILoggerRef)
            {
                ((ILoggerRef)m_delegateImpl).Log = log;
            }
            else
            {
                MethodInfo meth;
                PropertyInfo prop;

                if (OZReflection.GetAttribute(m_delegateImpl, typeof(LoggerRefAttribute), out meth))
                {
                    meth.Invoke(m_delegateImpl, new object[] { log });
                }
                else if (OZReflection.GetAttribute(m_delegateImpl, typeof(LoggerRefAttribute), out prop))
                {
                    prop.SetValue(m_delegateImpl, log, null);
                }
            }
        }

        #region IDelegate

        /// <summary>
        /// A handler without an init member only produces a warning, so callers cannot tell from
        /// here whether init ran.
        /// </summary>
        internal void Init(string param)
        {
            if (m_delegate != null)
            {
                m_delegate.Init(param);
            }
            else if (null != m_init)
            {
                m_init.Invoke(m_delegateImpl, new object[] { param });
            }
            else
            {
                log.Warn("Init method is not implemented");
            }
        }

        /// <summary>
        /// Unlike the other forwarders, Close logs and swallows any exception, so an error in the
        /// handler does not reach the caller.
        /// </summary>
        internal void Close()
        {
            try
            {
                if (m_delegate != null)
                {
                    m_delegate.Close();
                }
                else if (null != m_close)
                {
                    m_close.Invoke(m_delegateImpl, null);
                }
                else
                    log.Warn("Close method is not implemented");
            }
            catch (Exception exception)
            {
                log.Error("Error during closing delegate.", exception);
            }
        }

        /// <summary>
        /// Returns the handler's string result. Null comes back both when no insert member exists
        /// and when a reflective method returns a non-string, because of the as cast. Exceptions
        /// from reflective calls arrive wrapped in TargetInvocationException.
        /// </summary>
        internal string Insert(OZDACItem dac, IDictionary @params)
        {
            if (m_delegate != null)
            {
                return m_delegate.Insert(dac, @params);
            }
            if (null != m_insert )
            {
                return m_insert.Invoke(m_delegateImpl, new object[] { dac , @params }) as string;
            }
            log.Warn("Insert method is not implemented");
            return null;
        }

        /// <summary>
        /// Same dispatch and null rules as Insert.
        /// </summary>
        internal string Update(OZDACItem dac, IDictionary @params)
        {
            if (m_delegate != null)
            {
                return m_delegate.Update(dac, @params);
            }
            if (null != m_update)
            {
                return m_update.Invoke( m_delegateImpl, new object[] { dac, @params } ) as string;
            }
            log.Warn("Update method is not implemented");
            return null;
        }

        internal string Delete(OZDACItem dac, IDictionary @params)
        {
            if (m_delegate != null)
            {
                return m_delegate.Delete(dac, @params);
            }
            if (null != m_delete)
            {
                return m_delete.Invoke( m_delegateImpl, new object[] { dac, @params } ) as string;
            }
            log.Warn("Delete method is not implemented");
            return null;
        }

        /// <summary>
        /// Follows the same order of interface, then method, then warning, and returns null when
        /// nothing handles the call.
        /// </summary>
        internal string Commit()
        {
            if (m_delegate != null)
            {
                return m_delegate.Commit();
            }
            if (null != m_commit)
            {
                return m_commit.Invoke(m_delegateImpl, null) as string;
            }
            log.Warn("Commit method is not implemented");
            return null;
        }

        internal void Rollback()
        {
            if (m_delegate != null)
            {
                m_delegate.Rollback();
            }
            else if (null != m_rollback)
            {
                m_rollback.Invoke(m_delegateImpl, null);
            }
            else
                log.Warn("Rollback method is not implemented");
        }

        #endregion

        /// <summary>
        /// A method marked with attrType takes precedence and receives the value as its single
        /// argument; otherwise a marked property is set. When neither exists, an OZBindException is
        /// thrown if isMandatory is true, and nothing happens otherwise.
        /// </summary>
        internal void Invoke(System.Type attrType, object parameter, bool isMandatory)
        {
            MethodInfo meth;
            PropertyInfo prop;

            if (OZReflection.GetAttribute(m_delegateImpl, attrType, out meth))
            {
                meth.Invoke(m_delegateImpl, new object[] { parameter });
            }
            else if (OZReflection.GetAttribute(m_delegateImpl, attrType, out prop))
            {
                prop.SetValue(m_delegateImpl, parameter, null);
            }
            else
            {
                if (isMandatory)
                {
                    throw SecureLevelFactory.GetOZBindException(
                        "Delegate",
                        "Cannot find proper member, check if the delegate library is set correctly.");
                }
            }
        }

        /// <summary>
        /// Shorthand that treats the member as mandatory.
        /// </summary>
        internal void Invoke(System.Type attrType, object parameter)
        {
            Invoke(attrType, parameter, true);
        }
    }
}
