using System;
using System.Collections;
using System.Text.RegularExpressions;

using Microsoft.JScript.Vsa;
using Microsoft.JScript;

using oz.framework.db;
using oz.framework.log;
using oz.framework.policy;
using oz.framework.errorcode;
using oz.script.js;
using oz.util;
using MetaClass = oz.dm.meta.OZClassID;

namespace oz.dm.meta
{
    /// <summary>
    /// <code>OZTransaction</code> object is a collection of
    /// store operations that are executed on one or more database
    /// within the boundary of a single database transaction.
    /// </summary>
    public class OZTransaction : OZComponent
    {

        #region OZComponent implementation

        internal override OZDataModule DataModule
        {
            [JScriptMethod("GetDataModule")]
            get
            {
                return m_module;
            }
        }

        internal override MetaClass ClassID
        {
            get
            {
                // Identifies this component as a transaction.
                return MetaClass.META_TRANSACTION;
            }

        }

        internal override OZComponent Parent
        {
            set
            {
                // The value must be an OZDataModule; this also registers the transaction with the
                // module.
                m_module = value as OZDataModule;
                m_module.AddTrasaction(this);
            }
            get
            {
                return m_module;
            }
        }

        internal override OZAttributeList Attribute
        {
            set
            {
                base.Attribute = value;
            }
        }

        #endregion

        #region OZArrayList implementation

        [JScriptMethod("GetInputData")]
        public Object GetInputData()
        {
            JSObject result = null;

            // Input is screened so that only JSON-shaped text reaches the script evaluator, which
            // would otherwise run any expression it is given. Null passes the check.
            if (!IsJsonText(m_inputData))
            {
                throw SecureLevelFactory.GetOZBindException("invalid input data");
            }

            string json = "var json="+m_inputData;
            // The single static engine is shared by every transaction.
            lock (EngineLock)
            {
                result = (JSObject)Eval.JScriptEvaluate(json, Engine);
            }

            return result;


        }

        public void SetInputData(string s)
        {
            this.m_inputData = s;
        }

        private static bool IsJsonText(string text)
        {
            if (text == null)
            {
                return true;
            }
            // Escape sequences become "@", so the string pattern in the next step cannot stop on
            // an escaped quote.
            string t = Regex.Replace(text, @"\\(?:[""\\/bfnrt]|u[0-9a-fA-F]{4})", "@");
            // Strings, true, false, null and numbers each collapse to "]". For example,
            // {"a":[1,"x"]} becomes {]:[],]]}.
            t = Regex.Replace(t, @"""[^""\\\n\r]*""|true|false|null|-?[0-9]+(?:\.[0-9]*)?(?:[eE][+\-]?[0-9]+)?", "]");
            // An opening bracket that starts a value is removed together with the separator before
            // it, so {]:[],]]} becomes {]],]]}.
            t = Regex.Replace(t, @"(?:^|:|,)(?:[ \t\r\n]*\[)+", "");
            // The text is accepted only if nothing but brackets, braces, colons, commas and
            // whitespace remain.
            return Regex.IsMatch(t, @"^[\],:{} \t\r\n]*$");
        }

        public ArrayList getStoreList()
        {
            return this.storeList;
        }


        private string m_inputData = string.Empty;
        // storeList를 ExcuteTransaction마다 초기화하면 자신이 속한 DataModule이 사용하는 
        // 다른 Transaction Object의 storeList 가 초기화 되어버림.
        private ArrayList storeList = new ArrayList();
        /// <summary>
        /// Executes the named transaction set.
        /// </summary>
        /// <param name="setName">
        /// OZTransactionSet name to be executed
        /// </param>
        [JScriptMethod("ExecuteTransaction")]
        public object ExecuteTransaction(string setName,object json)
        {
            object result = null;

            OZTransactionSet set = this.DataModule.GetTransactionSet(setName);
            
            // The pre-event fires before the store is added or initialised, so script handlers run
            // ahead of any store work.
            DataModule.FireScriptEvent(EventID.TS_PreExecuteTransaction, set);
            OZDataStore store = set.DataStore;
            // A store is initialised only the first time this transaction uses it; later calls
            // reuse it without Init.
            if (storeList.Contains(store) == false)
            {
                this.storeList.Add(store);
                store.Init();
            }
            OZRDBStore dbStore = store as OZRDBStore;

            string decodeSet = string.Empty;
            string encodeSet = string.Empty;
            if (dbStore != null)
            {
                decodeSet = dbStore.DecodeSet;
                encodeSet = dbStore.EncodeSet;
            }

            // The result is whatever the set produces from the json argument.
            result = set.GetJson(json);

            DataModule.FireScriptEvent(EventID.TS_PostExecuteTransaction, set);
            return result;
        }

        /// <summary>
        /// Commits all the changes made to the OZTransactionSets by the store
        /// operations to the database.
        /// </summary>
        /// <exception cref="OZBindException">
        /// if commit has failed.
        /// </exception>
        /// <remarks>
        /// If the script engine calls this method, <code>OZTransaction</code> 
        /// object will commit all the data changes of the
        /// <code>OZStore</code> objects in the data module.
        /// </remarks>
        [JScriptMethod("CommitTransaction")]
        public void CommitTransaction()
        {
            // Loops over every transaction set in the data module, not only the sets this
            // transaction executed.
            int count = this.DataModule.TranasctionSet.Count;

            for (int i = 0; i < count; i++)
            {
                OZTransactionSet set = this.DataModule.TranasctionSet[i];
                // Each set's store must be an OZRDBStore; this cast sits outside the try block.
                OZRDBStore store = (OZRDBStore)set.DataStore;
                // A store that no statement opened has nothing to end.
                if (store.GetConnection() == null)
                {
                    continue;
                }
                try
                {
                    // Sets with no open transaction skip the commit but are still reset below.
                    if (store.GetConnection().Transaction != null)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(this.Name
                                      , "Commit transaction");
                        }
                        store.GetConnection().Transaction.Commit();
                    }
                    set.RollBack = false;
                    
                    
                }
                catch (Exception e)
                {
                    // The first failure ends the loop, so later sets are not committed. Only the
                    // message of the original exception is kept, under the transaction error code.
                    throw SecureLevelFactory.GetOZBindException
                        (OZErrorCode.OZTRANSACTION_EXEC_ERROR
                         , e.Message);
                }
                finally
                {
                    // Runs on success and on failure, so the connection never keeps a transaction
                    // that has ended.
                    store.GetConnection().Transaction = null;
                }
            }
        }

        /// <summary>
        /// Discards all the changes made to the OZTransactionSets by the store
        /// operations since the last commit.
        /// </summary>
        /// <exception cref="OZBindException">
        /// if rollback fails.
        /// </exception>
        /// <remarks>
        /// If the script engine calls this method, <code>OZTransaction</code> 
        /// object will roll back all the operations since the last 
        /// commit.
        /// </remarks>
        [JScriptMethod("RollbackTransaction")]
        public void RollbackTransaction()
        {
            // Covers every transaction set in the data module, in the same order as
            // CommitTransaction.
            int count = this.DataModule.TranasctionSet.Count;

            for (int i = 0; i < count; i++)
            {
                OZTransactionSet set = this.DataModule.TranasctionSet[i];
                // Each set's store must be an OZRDBStore; this cast sits outside the try block.
                OZRDBStore store = (OZRDBStore)set.DataStore;
                // A store that no statement opened has nothing to end.
                if (store.GetConnection() == null)
                {
                    continue;
                }
    
                try
                {

                    if (store.GetConnection().Transaction != null)
                    {
                        if (log.IsDebugEnabled)
                        {
                            log.Debug(this.Name
                                      , "Rolling back transaction");
                        }

                        store.GetConnection().Transaction.Rollback();
                    }
                    // The flag is cleared after rollback, just as after a commit.
                    set.RollBack = false;
                    
                    
                }
                catch (Exception e)
                {
                    // The first failure ends the loop, so later sets are not rolled back.
                    throw SecureLevelFactory.GetOZBindException
                        (OZErrorCode.OZTRANSACTION_EXEC_ERROR
                         , e.Message);
                }
                finally
                {
                    // Clears the reference whether or not the rollback succeeded.
                    store.GetConnection().Transaction = null;
                }
            }
        }

        #endregion
        #region JSU

        /// <summary>
        /// A single engine is created once and shared by all instances for evaluating input data.
        /// </summary>
        private static  VsaEngine Engine = VsaEngine.CreateEngine();
        private static readonly object EngineLock = new object();
        protected OZDataModule m_module = null;
        #endregion
    }
}
