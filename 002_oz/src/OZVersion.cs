/// <summary>
/// Integer level codes, one per named release level, plus a development code and a product code.
/// LEVEL_CODE_LATEST repeats the literal of LEVEL_CODE_9_0_0 instead of referring to it, so the two
/// agree only while both literals match. As public constants, the values are copied into every
/// assembly that uses them at compile time.
/// </summary>
internal class OZVersion
{
	public const int LEVEL_CODE_DEVELOPMENT = 10001;
	public const int LEVEL_CODE_RELEASE_4_0 = 20040630;
	public const int LEVEL_CODE_1_5_PRE = 20040715;
	public const int LEVEL_CODE_1_5 = 20040909;
	public const int LEVEL_CODE_1_5_1_PRE = 20041025;
	public const int LEVEL_CODE_1_5_1 = 20041026;
	public const int LEVEL_CODE_1_5_2 = 20050126;
	public const int LEVEL_CODE_1_5_3 = 20050330;
	public const int LEVEL_CODE_1_5_4 = 20050407;
	public const int LEVEL_CODE_1_6_PRE = 20050708;
	public const int LEVEL_CODE_1_6 = 20050712;
	public const int LEVEL_CODE_1_6_1 = 20050715;
	public const int LEVEL_CODE_1_6_3 = 20051223;
	public const int LEVEL_CODE_1_6_4 = 20060526;
	public const int LEVEL_CODE_1_6_5 = 20060614;
	public const int LEVEL_CODE_2_0_0 = 20061201;
	public const int LEVEL_CODE_2_0_2 = 20070103;
	public const int LEVEL_CODE_2_0_1 = 20070901;
	public const int LEVEL_CODE_2_0_6 = 20080411;
	public const int LEVEL_CODE_2_0_7 = 20080505;
	public const int LEVEL_CODE_2_0_8 = 20080601;
	public const int LEVEL_CODE_2_0_9 = 20080804;
	public const int LEVEL_CODE_2_1_0 = 20080901;
	public const int LEVEL_CODE_2_1_1 = 20081001;
	public const int LEVEL_CODE_2_1_2 = 20090323;
	public const int LEVEL_CODE_2_1_3 = 20101020;
	public const int LEVEL_CODE_2_1_4 = 20101030;
	public const int LEVEL_CODE_2_1_5 = 20110224;
	public const int LEVEL_CODE_3_0_0 = 20140527;
	public const int LEVEL_CODE_4_0_0 = 20180814;
	public const int LEVEL_CODE_9_0_0 = 20201209;
	public const int LEVEL_CODE_LATEST = 20201209;
	public const int LEVEL_CODE_PRODUCT = 2007;
}
