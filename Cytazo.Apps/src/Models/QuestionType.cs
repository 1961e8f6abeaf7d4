/*
 * How an audience question is answered; Undefined is the zero default.
 */
namespace Cytazo.Apps.Models
{
	public enum QuestionType
	{
		Undefined,
		SingleAnswer,
		MultiAnswer,
		TextAnswer
	}
}
