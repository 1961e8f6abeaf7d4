/*
 * A response that carries only its StatusCode.
 */
using Cytazo.Apps.Service.Contracts;

namespace Cytazo.Apps.Models.Service
{
	public class StatusResponse
	{
		public StatusCode StatusCode { get; set; }
	}
}
