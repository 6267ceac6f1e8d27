using System;
using System.IO;
using System.Web;

/// <summary>
/// Form의 Header 부분을 관장
/// Header 부분에는 Form의 버전 및 비밀번호, 메모사용을 위한 정보가 들어 있다.
/// </summary>
internal class FormHeader
{
    /// <summary>
    /// File Stream의 Form의 시작을 알리는 Header
    /// </summary>
    public const string HeaderSignature = "OZZ";

    /// <summary>
    /// 비밀번호 유무에 대한 정보 저장
    /// </summary>
    private bool hasPassword;

    /// <summary>
    /// 메모 사용 유무에 대한 정보 저장
    /// </summary>
    private bool memoAllowed;

    /// <summary>
    /// Form 버전에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] versionDigest;

    /// <summary>
    /// 비밀번호에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] passwordDigest;

    /// <summary>
    /// Form data에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] formDigest;

    /// <summary>
    /// 수식의 data에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] dataDigest;

    /// <summary>
    /// 출력물 수정 작업 내용에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] modificationDigest;

    /// <summary>
    /// 파라미터 data에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] parameterDigest;

    /// <summary>
    /// 페이지 data에 대한 MessageDigest Byte Array
    /// </summary>
    private byte[] pageDigest;

    /// <summary>
    /// Form 버전 정보
    /// </summary>
    private FormVersion version = new FormVersion();

    /// <summary>
    /// Starts with both flags false, all digests null and every version byte at 1.
    /// </summary>
    public FormHeader()
    {
    }

    /// <summary>
    /// 비밀번호 및 메모사용 유무에 대한 정보를 가진 1byte의 데이터를 저장, 반환하는 property
    /// get method 호출 시 비밀번호 정보와 메모사용 정보를 2^비트 위치의 정수로 만들어 1 byte의 데이터로 반환한다.
    /// 비밀번호의 경우 첫번째 비트를 사용한다. 비밀번호 사용 정보가 있을 경우 이 비트가 셋팅되며 byte 값이 1이다.
    /// 메모사용의 경우 두번째 비트를 사용하며 메모사용 시 two를 value값으로 가진다.
    /// ex) 비밀번호가 있으면 Flag는 1, 비밀번호가 없으며 메모사용을 사용하지 않을 경우 Flag 는 0을 리턴
    /// ex) 비밀번호가 있고 메모를 사용하면 Flag는 3을 리턴
    /// </summary>
    public byte Flag
    {
        get
        {
            return (byte)((this.HasPassword ? 1 : 0) | (MemoAllowed ? 2 : 0));
        }
        // Bits above bit 1 are ignored, so setting 0xFF and reading Flag back gives 3.
        set
        {
            this.HasPassword = ((value & 1) != 0); //1번째 bit가 1이면 flag의 값은 1 or 3 그러므로 2^0 = 1
            this.MemoAllowed = ((value & 2) != 0); //2번째 bit가 2^1 = 2 일때 메모사용에 대한 flag
        }
    }

    /// <summary>
    /// Form의 버전을 4 byte로 저장하는 property
    /// </summary>
    public FormVersion Version
    {
        get
        {
            return this.version;
        }
        // No null check; after setting null, Version returns null.
        set
        {
            this.version = value;
        }
    }

    /// <summary>
    /// 버전의 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] VersionMessageDigest
    {
        get
        {
            return this.versionDigest;
        }
        // Digest arrays are stored by reference, not copied, and each stays null until set. The
        // same holds for every digest property here.
        set
        {
            this.versionDigest = value;
        }
    }

    /// <summary>
    /// 비밀번호의 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] PasswordMessageDigest
    {
        get
        {
            return this.passwordDigest;
        }
        set
        {
            this.passwordDigest = value;
        }
    }

    /// <summary>
    /// Form의 데이터에 대한 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] FormMessageDigest
    {
        get
        {
            return this.formDigest;
        }
        set
        {
            this.formDigest = value;
        }
    }

    /// <summary>
    /// Form의 수식데이터에 대한 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] DataMessageDigest
    {
        get
        {
            return this.dataDigest;
        }
        set
        {
            this.dataDigest = value;
        }
    }

    /// <summary>
    /// Form의 출력물 수정 작업 내용에 대한 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] ModificationMessageDigest
    {
        get
        {
            return this.modificationDigest;
        }
        set
        {
            this.modificationDigest = value;
        }
    }

    /// <summary>
    /// 파라미터 데이터에 대한 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] ParameterMessageDigest
    {
        get
        {
            return this.parameterDigest;
        }
        set
        {
            this.parameterDigest = value;
        }
    }

    /// <summary>
    /// 페이지 데이터에 대한 MessageDigest Byte Array를 저장하는 property
    /// </summary>
    public byte[] PageMessageDigest
    {
        get
        {
            return this.pageDigest;
        }
        set
        {
            this.pageDigest = value;
        }
    }

    /// <summary>
    /// 비밀번호의 유무를 true, false로 표시하고 저장하는 property
    /// </summary>
    public bool HasPassword
    {
        get
        {
            return this.hasPassword;
        }
        set
        {
            this.hasPassword = value;
        }
    }

    /// <summary>
    /// 메모 사용 유무를 true, false로 표시하고 저장하는 property
    /// </summary>
    public bool MemoAllowed
    {
        get
        {
            return this.memoAllowed;
        }
        set
        {
            this.memoAllowed = value;
        }
    }
}

/// <summary>
/// Four one-byte version numbers. GetBytes and setVersion share one order: header, password,
/// modification, data.
/// </summary>
internal class FormVersion
{
    public System.Byte HeaderVersion = (Byte)1;
    public System.Byte PasswordVersion = (Byte)1;
    public System.Byte ModificationVersion = (Byte)1;
    public System.Byte DataVersion = (Byte)1;

    public FormVersion()
    {
    }

    /// <summary>
    /// Each int keeps only its low byte in the default unchecked context: 257 becomes 1 and -1
    /// becomes 255.
    /// </summary>
    public FormVersion(System.Int32 header, System.Int32 password, System.Int32 formmodi, System.Int32 data)
    {
        this.HeaderVersion = (Byte)header;
        this.PasswordVersion = (Byte)password;
        this.ModificationVersion = (Byte)formmodi;
        this.DataVersion = (Byte)data;
    }

    public System.Byte[] GetBytes()
    {
        // A new array on each call, so changes to it do not reach these fields.
        System.Byte[] ver = new System.Byte[4];
        ver[0] = HeaderVersion;
        ver[1] = PasswordVersion;
        ver[2] = ModificationVersion;
        ver[3] = DataVersion;
        return ver;
    }

    public void setVersion(System.Byte[] ver)
    {
        // Null or any length other than 4 is ignored silently, and the previous values remain.
        if (ver == null || ver.Length != 4)
        {
            return;
        }
        this.HeaderVersion = ver[0];
        this.PasswordVersion = ver[1];
        this.ModificationVersion = ver[2];
        this.DataVersion = ver[3];
    }
}
