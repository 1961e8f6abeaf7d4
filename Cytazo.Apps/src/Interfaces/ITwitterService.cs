/*
 * Fetches the tweets for a hashtag as TweetPCL items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Cytazo.Apps.Models;

namespace Cytazo.Apps.Interfaces
{
	public interface ITwitterService
	{
		Task<List<TweetPCL>> GetTweets(string hashTag);
	}
}
