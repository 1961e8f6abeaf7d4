namespace Cytazo.Apps.Service.Contracts
{
	/// <summary>
	/// Undefined is a new response's "no status yet".
	/// </summary>
	public enum StatusCode
	{
		Undefined,
		Ok,
		Error,
		AllreadyAnwered,
		NotModified
	}
}
