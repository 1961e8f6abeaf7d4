/*
 * An audience question's answer: the chosen alternative ids and a free-text comment.
 */
using System.Collections.Generic;

namespace Cytazo.Apps.Service.Contracts
{
	public class ActivityQuestionForAudienceAnswerEditModel
	{
		public int ActivityQuestionForAudienceId { get; set; }

		public List<int> ActivityQuestionForAudienceAlternativeIds { get; set; }

		public string Comment { get; set; }
	}
}
