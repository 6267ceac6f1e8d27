/// <summary>
/// Hash algorithm picked by HashUtil: xaZQ MD5, x6YQ SHA-1 (the default), x7YQ SHA-256,
/// x8YQ SHA-384, x9YQ SHA-512.
/// </summary>
internal enum zhkZ
{
	xaZQ,
	x6YQ,
	x7YQ,
	x8YQ,
	x9YQ
}
