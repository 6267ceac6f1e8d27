/*
 * Per-key counting gate for data module files. Acquire takes one slot and blocks while the count
 * is at or above m_max. AcquireAll adds m_max at once, then waits until outstanding single holders
 * have released, giving it exclusive use. GetInstance keeps one gate per key in a static table and
 * creates it on first request. Every lock attempt gives up after 30 seconds with
 * InvalidOperationException. Acquire must be paired with Release and AcquireAll with ReleaseAll.
 */
using System;
using System.Collections;
using System.Threading;

sealed class DataModuleSync {

    private readonly int m_max;
    private volatile int m_count;

    // 同時にいくつのデータモジュールの処理可能か

    private static int s_maxConcurrentAccess = 10;

    // データモジュールファイルの同期オブジェクト
    private static Hashtable s_instances = new Hashtable();

    /// <summary>
    /// Guards s_instances; the empty array serves only as a lock object.
    /// </summary>
    private static readonly object[] s_instancesLock = new object[0];

    // StorageKEyから同期オブジェクトを取得
    public static DataModuleSync GetInstance(object key) {
        if (!Monitor.TryEnter(s_instancesLock, 30000)) {
            throw new System.InvalidOperationException("Failed to get lock. ");
        }
        try {
            // Lookup and creation happen under one lock, so concurrent callers with equal keys get
            // the same gate.
            DataModuleSync z = (DataModuleSync)s_instances[key];
            if (z == null) {
                z = new DataModuleSync();
                s_instances[key] = z;
            }
            return z;
        }
        finally {
            Monitor.PulseAll(s_instancesLock);
            Monitor.Exit(s_instancesLock);
        }
    }

    // 処理可能データモジュール数

    public static int MaxConcurrentAccess {
        get {
            return s_maxConcurrentAccess;
        }
        // Only gates created afterwards use the new value, since the private constructor reads it
        // at creation.
        set {
            if (value <= 0) {
                throw new System.InvalidOperationException("Value must be bigger than 0. (" + value + ")");
            }
            s_maxConcurrentAccess = value;
        }
    }

    // プライベートコンストラクタ

    private DataModuleSync() : this(s_maxConcurrentAccess) {
    }

    /// <summary>
    /// Monitor on which AcquireAll waits for single holders to drain; release pulses it when the
    /// count is back to exactly m_max.
    /// </summary>
    private readonly Object[] m_allLock = new object[0];

    // コンストラクタ (パブリック)

    public DataModuleSync(int max) {
        if (max <= 0) {
            throw new System.InvalidOperationException("Value must be bigger than 0. (" + max + ")");
        }
        m_max = max;
        m_count = 0;
    }

    // 内部ロジック (プライベート)

    private void release(int step) {
        if (!Monitor.TryEnter(this, 30000)) {
            throw new System.InvalidOperationException("Failed to get lock. ");
        }
        try {
            m_count -= step;
            if (m_count < m_max) {
                Monitor.PulseAll(this);
            }
            // The count equals m_max when an AcquireAll has added m_max and all single holders
            // have left. For example, with max 10 and 3 readers the count is 13, then 10 after
            // three Release calls.
            if (m_max == m_count) {
                if (!Monitor.TryEnter(m_allLock, 30000)) {
                    throw new System.InvalidOperationException("Failed to get lock. ");
                }
                try {
                    Monitor.PulseAll(m_allLock);
                }
                finally {
                    Monitor.Exit(m_allLock);
                }
            }
        }
        finally {
            Monitor.PulseAll(this);
            Monitor.Exit(this);
        }
    }

    private void acquire(int step) {
        if (!Monitor.TryEnter(this, 30000)) {
            throw new System.InvalidOperationException("Failed to get lock. ");
        }
        try {
            // An interrupt is swallowed and the loop re-checks, so the wait only ends when the
            // count drops below m_max.
            while (m_count >= m_max) {
                try {
                    Monitor.Wait(this);
                }
                catch (ThreadInterruptedException) {
                }
            }
            // The step is added even if it pushes the count past m_max; that excess is what holds
            // new Acquire calls back while AcquireAll waits.
            m_count += step;
        }
        finally {
            Monitor.PulseAll(this);
            Monitor.Exit(this);
        }
    }

    // パブリックなメソッド

    public void Acquire() {
        acquire(1);
    }

    public void Release() {
        release(1);
    }

    public void AcquireAll() {
        acquire(m_max);
        if (!Monitor.TryEnter(m_allLock, 30000)) {
            throw new System.InvalidOperationException("Failed to get lock. ");
        }
        try {
            // Loops until every reader that held a slot before AcquireAll has released.
            while (m_count != m_max) {
                try {
                    Monitor.Wait(m_allLock);
                }
                catch (ThreadInterruptedException) {
                }
            }
        }
        finally {
            Monitor.Exit(m_allLock);
        }
    }

    public void ReleaseAll() {
        // Subtracts the m_max added by AcquireAll, and the release wakes callers waiting in
        // acquire.
        release(m_max);
    }
}
