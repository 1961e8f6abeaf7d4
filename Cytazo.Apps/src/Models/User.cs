/*
 * A user as the API sends it; ByLine joins the non-empty values of Title and Company.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Cytazo.Apps.Models
{
	public class User
	{
		public string Id { get; set; }

		public string Email { get; set; }

		public string Name { get; set; }

		public string Company { get; set; }

		public string Title { get; set; }

		public string AvatarUrl { get; set; }

		/// <summary>
		/// Title and company, e.g. "Developer, Cytazo".
		/// </summary>
		[JsonIgnore]
		public string ByLine {
			// Example: an empty Title with Company "Cytazo" gives "Cytazo"; when both are empty
			// the result is an empty string.
			get { return string.Join (", ", new [] { Title, Company }.Where (s => !string.IsNullOrEmpty (s))); }
		}
	}
}
