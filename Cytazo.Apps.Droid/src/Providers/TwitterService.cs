/*
 * Fetches tweets for a search query through LinqToTwitter with application-only authorization and
 * maps them to TweetPCL models for shared code. It is registered through the Xamarin.Forms
 * DependencyService. Each call authorizes again, runs one search for up to 20 tweets, drops
 * retweets and possibly sensitive tweets, and keeps at most 15.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cytazo.Apps.Interfaces;
using LinqToTwitter;
using System.Threading.Tasks;
using Cytazo.Apps.Models;

[assembly: Xamarin.Forms.Dependency(typeof(Cytazo.Apps.Droid.Providers.TwitterService))]
namespace Cytazo.Apps.Droid.Providers
{

    public class TwitterService : ITwitterService
    {
        public async Task<List<TweetPCL>> GetTweets(string hashTag)
        {
            // setup our authorization credentials
            var auth = new ApplicationOnlyAuthorizer()
            {
                CredentialStore = new InMemoryCredentialStore
                {
                    ConsumerKey = "YOUR_TWITTER_CONSUMER_KEY",
                    ConsumerSecret = "YOUR_TWITTER_CONSUMER_SECRET",
                }
            };
            // Obtains the application-only authorization before any query. It runs on every call
            // and is not cached between calls.
            await auth.AuthorizeAsync();

            // create a context
            var twitterCtx = new TwitterContext(auth);


          
            // The search yields a single Search result whose Statuses hold the tweets, and Count
            // == 20 asks for up to 20 of them.
            var tweets =
                await
                    (from tweet in twitterCtx.Search
                     where tweet.Type == SearchType.Search &&
                           tweet.Query == hashTag &&
                           tweet.Count==20
                     select tweet)
                     .SingleOrDefaultAsync();

            return (tweets == null || tweets.Statuses == null) ? new List<TweetPCL>() : tweets.Statuses.Where(tweet =>
                        tweet.RetweetedStatus.StatusID == 0 &&
                        tweet.PossiblySensitive == false
                    ).Select(
                        tweet => new TweetPCL
                        {

                            TweetedImage = (tweet.Entities?.MediaEntities.Count > 0) ? tweet.Entities?.MediaEntities?[0].MediaUrlHttps ?? "" : "",
                            ScreenName = tweet.User?.ScreenNameResponse ?? "",
                            Text = tweet.Text,
                            Name = tweet.User.Name,
                            CreatedDate = tweet.CreatedAt,
                            Url = $"https://twitter.com/{tweet.User.ScreenNameResponse}/status/{tweet.StatusID}",
                            Image = (tweet.RetweetedStatus != null && tweet.RetweetedStatus.User != null)
                        ? (tweet.RetweetedStatus.User.ProfileImageUrl.Replace("http://", "https://"))
                        : tweet.User.ProfileImageUrl.Replace("http://", "https://")

                        }
                    ).Take(15).ToList();
        }
    }
}
