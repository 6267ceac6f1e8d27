/*
 * Decides, for each incoming viewer connection, whether a device may use the server under the
 * configured viewer limits, and records the devices it admits. check is the entry point. It reads
 * the viewer type and device number from the environment and drops types and devices that are
 * skipped or not allowed. A device that is already registered passes. For any other device, check
 * tries the limits from widest to narrowest: total, then mobile, then PC, then per platform.
 * Admitted devices go into per-platform hashtables through AddViewer, and the Registered* totals
 * that later checks compare against are the counts of those tables. The limits and the
 * allowed-type list must be set through the properties and AddAllowViewr before check is called.
 */
using System;
using System.Collections;
using oz.framework.cp.io;
using oz.framework.errorcode;
using oz.framework.cp;
using oz.util;
using zXdZ = oz.framework.cp.message.OZEnvironment;

class ViewerLicenseChecker
{
    /// <summary>
    /// When false, check returns at once and no limit applies.
    /// </summary>
    bool isMaxClient;
    /// <summary>
    /// Limit fields: -1 means unlimited and a positive value is a cap. Zero, or any other negative
    /// value, means that tier is not used and check falls through to the next one.
    /// </summary>
    int totalCnt;
    int mobileCnt;
    int pcCnt;
    int iosCnt;
    int androidCnt;
    int winrtCnt;
    int activexCnt;

    /// <summary>
    /// Registered device numbers per platform, stored as keys with empty-string values; each
    /// table's Count is the number of licensed devices of that platform.
    /// </summary>
    Hashtable registeredIOSDevices = new Hashtable();
    Hashtable registeredAndroidDevices = new Hashtable();
    Hashtable registeredWinRTDevices = new Hashtable();
    Hashtable registeredActiveXDevices = new Hashtable();
    /// <summary>
    /// Individual ActiveX device numbers taken from a semicolon-separated DeviceNo; isRegistered
    /// matches ActiveX clients against these rather than against registeredActiveXDevices.
    /// </summary>
    Hashtable activeXUsers = new Hashtable();

    /// <summary>
    /// Viewer type codes that are allowed at all, each mapped to a display name; check rejects any
    /// type not present here.
    /// </summary>
    Hashtable viewerTypeList = new Hashtable();

    public ViewerLicenseChecker()
    {
    }

    public int RegisteredAndroid
    {
        get
        {
            return registeredAndroidDevices.Count;
        }
    }

    public bool IsExsit(int viewerType)
    {
        return viewerTypeList.Contains(viewerType);
    }

    public int RegisteredIOS
    {
        get
        {
            return registeredIOSDevices.Count;
        }
    }

    public int RegisteredWinRT
    {
        get
        {
            return registeredWinRTDevices.Count;
        }
    }

    /// <summary>
    /// Hashtable.Add throws ArgumentException if the same viewerType is added twice.
    /// </summary>
    public void AddAllowViewr(int viewerType, string viewerName)
    {
        viewerTypeList.Add(viewerType, viewerName);
    }

    public bool IsMaxClient
    {
        get { return isMaxClient; }
        set { isMaxClient = value; }
    }

    public int TotalCnt
    {
        get { return totalCnt; }
        set { totalCnt = value; }
    }

    public int MobileCnt
    {
        get { return mobileCnt; }
        set { mobileCnt = value; }
    }

    public int PcCnt
    {
        get { return pcCnt; }
        set { pcCnt = value; }
    }

    public int IosCnt
    {
        get { return iosCnt; }
        set { iosCnt = value; }
    }

    public int AndroidCnt
    {
        get { return androidCnt; }
        set { androidCnt = value; }
    }

    public int WinrtCnt
    {
        get { return winrtCnt; }
        set { winrtCnt = value; }
    }

    public int ActivexCnt
    {
        get { return activexCnt; }
        set { activexCnt = value; }
    }
    
    /// <summary>
    /// Records str_hash under the platform of env.RVIEWER_TYPE only if it is not already there, so
    /// repeated calls for one device do not raise the count. For iOS, Android and WinRT a new entry
    /// also calls OZSystem.SaveClient; types other than the four platforms are ignored.
    /// </summary>
    private void AddViewer(zXdZ env, string str_hash)
    {
        switch (env.RVIEWER_TYPE)
        {
            case int type when type == (int)ClientType.RVIEWER_TYPE_IPHONE:
                if (registeredIOSDevices.ContainsKey(str_hash) == false)
                {
                    registeredIOSDevices.Add(str_hash, "");
                    OZSystem.SaveClient();
                }
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ANDROID:
                if (registeredAndroidDevices.ContainsKey(str_hash) == false)
                {
                    registeredAndroidDevices.Add(str_hash, "");
                    OZSystem.SaveClient();
                }
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_WINRT:
                if (registeredWinRTDevices.ContainsKey(str_hash) == false)
                {
                    registeredWinRTDevices.Add(str_hash, "");
                    OZSystem.SaveClient();
                }
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ACTIVEX:
                if (registeredActiveXDevices.ContainsKey(str_hash) == false)
                {
                    registeredActiveXDevices.Add(str_hash, "");
                }
                break;
        }
    }

    /// <summary>
    /// True when any limit that applies to this viewer is -1, checked in the order total, then
    /// mobile or PC class, then the viewer's own platform. Example: with TotalCnt 10, MobileCnt -1
    /// and an Android viewer, it returns true at the mobile check even if AndroidCnt is 2.
    /// </summary>
    private bool isUnlimited(zXdZ env, bool isMobileViewer, bool isPCViewr)
    {
        if(TotalCnt == -1)
        {
            return true;
        }

        if (isMobileViewer && MobileCnt == -1)
        {
            return true;
        }

        if (isPCViewr && PcCnt == -1)
        {
            return true;
        }

        switch (env.RVIEWER_TYPE)
        {
            case int type when type == (int)ClientType.RVIEWER_TYPE_IPHONE:
                if (IosCnt == -1)
                {
                    return true;
                }
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ANDROID:
                if (AndroidCnt == -1)
                {
                    return true;
                }
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_WINRT:
                if (WinrtCnt == -1)
                {
                    return true;
                }
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ACTIVEX:
                if (ActivexCnt == -1)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    /// <summary>
    /// iOS, Android and WinRT count as mobile; every other type, ActiveX included, is treated as PC
    /// by check.
    /// </summary>
    public bool isMobile(zXdZ env)
    {
        switch (env.RVIEWER_TYPE)
        {
            case int type when type == (int)ClientType.RVIEWER_TYPE_IPHONE:
                return true;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ANDROID:
                return true;

            case int type when type == (int)ClientType.RVIEWER_TYPE_WINRT:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Sum of all four platform tables, compared against TotalCnt in check.
    /// </summary>
    public int RegisteredCnt()
    {
        return RegisteredMobileCnt() + RegisteredPCnt();
    }

    public int RegisteredMobileCnt()
    {
        return registeredIOSDevices.Count + registeredAndroidDevices.Count + registeredWinRTDevices.Count;
    }

    public int RegisteredPCnt()
    {
        return registeredActiveXDevices.Count;
    }

    /// <summary>
    /// Empty for any type other than the four platforms; check treats an empty name as a reason to
    /// skip the viewer.
    /// </summary>
    private string getViewerName(zXdZ env)
    {
        string viewerName = "";
        switch (env.RVIEWER_TYPE)
        {
            case int type when type == (int)ClientType.RVIEWER_TYPE_IPHONE:
                viewerName = "iOS";
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ANDROID:
                viewerName = "Android";
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_WINRT:
                viewerName = "WinRT";
                break;

            case int type when type == (int)ClientType.RVIEWER_TYPE_ACTIVEX:
                viewerName = "ActiveX";
                break;

            default:
                viewerName = "";
                break;
        }

        return viewerName;
    }

    /// <summary>
    /// An ActiveX client counts as registered if any one part of its semicolon-separated DeviceNo
    /// is already in activeXUsers, so a client sending "a;b" matches after an earlier client sent
    /// "b". The other platforms need the exact DeviceNo as key.
    /// </summary>
    private bool isRegistered(zXdZ env)
    {
        switch (env.RVIEWER_TYPE)
        {
            case int type when type == (int)ClientType.RVIEWER_TYPE_IPHONE:
                return registeredIOSDevices.ContainsKey(env.DeviceNo);

            case int type when type == (int)ClientType.RVIEWER_TYPE_ANDROID:
                return registeredAndroidDevices.ContainsKey(env.DeviceNo);

            case int type when type == (int)ClientType.RVIEWER_TYPE_WINRT:
                return registeredWinRTDevices.ContainsKey(env.DeviceNo);

            case int type when type == (int)ClientType.RVIEWER_TYPE_ACTIVEX:
                {
                    string[] DeviceNos = OZString.Split(env.DeviceNo, ";");

                    for (int i=0;  i< DeviceNos.Length; i++)
                    {
                        if (activeXUsers.ContainsKey(DeviceNos[i]))
                        {
                            return true;
                        }
                    }

                }
                return false;

            default:
                return false;
        }
    }
    
    /// <summary>
    /// Returns normally when the viewer is allowed and throws OZCPException with
    /// MDUL_SPL_FAIL_TO_CONFIRM_SERVICE when it is not. Nothing is checked unless IsMaxClient is
    /// set.
    /// </summary>
    public void check(zXdZ env)
    {
        if (IsMaxClient)
        {
            if (env.RVIEWER_TYPE == Convert.ToInt32(ClientType.Unknown))
            {
                return;
            }

            // Only the four named platforms get a name; any other type returns here without a
            // check.
            string viewerName = getViewerName(env);
            if (OZString.IsNullOrEmpty(viewerName) == true)
            {
                return;
            }
            
            // Past this test only the ApplicationDesigner, QueryDesigner and WinRT type codes
            // continue; every other type returns without being counted.
            if (env.RVIEWER_TYPE != Convert.ToInt32(ClientType.ApplicationDesigner)
                && env.RVIEWER_TYPE != Convert.ToInt32(ClientType.QueryDesigner)
                && env.RVIEWER_TYPE != Convert.ToInt32(ClientType.RVIEWER_TYPE_WINRT)
                )
            {
                return;
            }

            //DeviceID가 없으면 예외처리
            if (OZString.IsNullOrEmpty(env.DeviceNo) == true)
            {
                throw new OZCPException(
                        OZErrorCode.MDUL_SPL_FAIL_TO_CONFIRM_SERVICE,
                        viewerName + " Viewer is not supported"
                        );
            }

            // The type must have been allowed through AddAllowViewr, otherwise the viewer is
            // refused even if slots remain.
            if (viewerTypeList.ContainsKey(env.RVIEWER_TYPE) == false)
            {
                throw new OZCPException(
                        OZErrorCode.MDUL_SPL_FAIL_TO_CONFIRM_SERVICE,
                        viewerName + " Viewer is not supported"
                        );
            }


            // A device that already holds a slot passes without using another one.
            if (isRegistered(env) == true)
            {
                return;
            }
            
            string hashKey = env.DeviceNo;
            bool isMobileViewer = isMobile(env);
            bool isPCViewr = !isMobile(env);

            if(isUnlimited(env, isMobileViewer, isPCViewr) == true)
            {
                return;
            }

            // A positive TotalCnt decides alone, and MobileCnt, PcCnt and the per-platform limits
            // are not consulted. Example: with TotalCnt 5 and 5 devices registered across all
            // platforms, check throws; with 4 registered, the device is added and accepted.
            if (TotalCnt > 0)
            {
                if(TotalCnt <= RegisteredCnt())
                {
                    throw new OZCPException(
                            OZErrorCode.MDUL_SPL_FAIL_TO_CONFIRM_SERVICE,
                            "Exceeded the number of allowed viewers."
                            );
                }

                AddViewer(env, hashKey);

                return;
            }
            
            // A positive MobileCnt decides only for mobile viewers, capped against the mobile
            // registered total; a PC viewer falls through to the next tiers.
            if (MobileCnt > 0)
            {
                if (isMobileViewer)
                {
                    if (MobileCnt <= RegisteredMobileCnt())
                    {
                        throw new OZCPException
                        (
                            OZErrorCode.MDUL_SPL_FAIL_TO_CONFIRM_SERVICE,
                            "Exceeded the number of allowed Mobile viewers."
                        );
                    }

                    AddViewer(env, hashKey);

                    return;
                }
            }

            // A positive PcCnt ends the check here, and the viewer is accepted without being added
            // to any table.
            if (PcCnt > 0)
            {
                return;
            }

            // Last tier, the viewer's own platform limit. Example: with IosCnt 3 and 2 iOS devices
            // registered, the device is added and check returns; with 3 registered, it breaks out
            // and reaches the throw below.
            switch (env.RVIEWER_TYPE)
            {
                case int type when type == (int)ClientType.RVIEWER_TYPE_IPHONE:
                    {
                        if (IosCnt > registeredIOSDevices.Count)
                        {
                            AddViewer(env, hashKey);

                            return;
                        }
                    }
                    break;

                case int type when type == (int)ClientType.RVIEWER_TYPE_ANDROID:
                    {
                        if (AndroidCnt > registeredAndroidDevices.Count)
                        {
                            AddViewer(env, hashKey);

                            return;
                        }
                    }
                    break;

                case int type when type == (int)ClientType.RVIEWER_TYPE_WINRT:
                    {
                        if (WinrtCnt > registeredWinRTDevices.Count)
                        {
                            AddViewer(env, hashKey);

                            return;
                        }
                    }
                    break;

                case int type when type == (int)ClientType.RVIEWER_TYPE_ACTIVEX:
                    {
                        if (ActivexCnt > registeredActiveXDevices.Count)
                        {
                            // Each semicolon-separated part of DeviceNo that is not yet known is
                            // added to activeXUsers; the whole DeviceNo goes into
                            // registeredActiveXDevices only if at least one part was new.
                            string[] DeviceNos = OZString.Split(env.DeviceNo, ";");

                            bool isInsert = false;
                            for (int i = 0; i < DeviceNos.Length; i++)
                            {
                                if (!activeXUsers.ContainsKey(DeviceNos[i]))
                                {
                                    activeXUsers.Add(DeviceNos[i], "");
                                    isInsert = true;
                                }
                            }
                            
                            if (isInsert)
                            {
                                AddViewer(env, hashKey);
                            }
                        }
                    }
                    break;
            }

            // Reached when no tier accepted the viewer; the message names the platform.
            throw new OZCPException(
                        OZErrorCode.MDUL_SPL_FAIL_TO_CONFIRM_SERVICE,
                        "Exceeded the number of allowed " + viewerName + " viewers."
                        );
        }
    }
}
