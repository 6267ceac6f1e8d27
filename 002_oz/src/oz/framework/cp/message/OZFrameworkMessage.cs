namespace oz.framework.cp.message
{
	/// <summary>
	/// Base of a framework response that keeps writing to the client; m_alive turns false once a
	/// write to the client fails.
	/// </summary>
	internal abstract class OZFrameworkMessage : OZMessage
	{
		protected bool m_alive = true;
	}
}
