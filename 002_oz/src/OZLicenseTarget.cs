/// <summary>
/// Product set a licence grants. It picks the command list OZFrameworkFactory.Init loads:
/// MANAGER all products, REPORT the report services, APPLICATION the application services.
/// Standard and Professional are editions that both grant all products. No member is 0, so a
/// type never set by a licence check is an unknown product and Init refuses it.
/// </summary>
internal enum OZLicenseTarget
{
	MANAGER = 1,
	REPORT = 2,
	APPLICATION = 3,

	Standard = MANAGER,
	Professional = MANAGER,
	Report = REPORT,
	Application = APPLICATION
}
