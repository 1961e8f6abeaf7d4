// Replaces LinqToTwitter: searches statuses read from the JSON file named by CYTAZO_STATUSES_FILE (unset or missing: none).
//
// The file is an array of statuses (names as below, case-insensitive; a missing RetweetedStatus means "not a retweet"):
// [ { "StatusID": 1, "Text": "Keynote #conf", "CreatedAt": "2026-12-14T09:00:00Z", "PossiblySensitive": false,
//     "User": { "Name": "Ann", "ScreenNameResponse": "ann", "ProfileImageUrl": "http://example/ann.png" },
//     "Entities": { "MediaEntities": [ { "MediaUrlHttps": "https://example/photo.jpg" } ] },
//     "RetweetedStatus": { "StatusID": 7, "User": { ... } } } ]
// A search returns the statuses whose text contains the query (ignoring case), newest first, at most Count.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.Json;
using System.Threading.Tasks;

namespace LinqToTwitter
{
	public class InMemoryCredentialStore
	{
		public string ConsumerKey { get; set; }
		public string ConsumerSecret { get; set; }
	}

	public class ApplicationOnlyAuthorizer
	{
		public InMemoryCredentialStore CredentialStore { get; set; }

		// The local statuses need no bearer token.
		public Task AuthorizeAsync() => Task.CompletedTask;
	}

	public enum SearchType
	{
		Search
	}

	public class Search
	{
		public SearchType Type { get; set; }
		public string Query { get; set; }
		public int Count { get; set; }
		public List<Status> Statuses { get; set; }
	}

	public class Status
	{
		public ulong StatusID { get; set; }
		public string Text { get; set; }
		public DateTime CreatedAt { get; set; }
		public bool PossiblySensitive { get; set; }
		public User User { get; set; }
		public Entities Entities { get; set; } = new Entities();
		public Status RetweetedStatus { get; set; }
	}

	public class User
	{
		public string Name { get; set; }
		public string ScreenNameResponse { get; set; }
		public string ProfileImageUrl { get; set; }
	}

	public class Entities
	{
		public List<MediaEntity> MediaEntities { get; set; } = new List<MediaEntity>();
	}

	public class MediaEntity
	{
		public string MediaUrlHttps { get; set; }
	}

	public class TwitterContext
	{
		public TwitterContext(ApplicationOnlyAuthorizer authorizer)
		{
		}

		public IQueryable<Search> Search => new SearchQuery(null);
	}

	public static class QueryableExtensions
	{
		public static Task<T> SingleOrDefaultAsync<T>(this IQueryable<T> query) => Task.Run(() => query.AsEnumerable().SingleOrDefault());
	}

	// A search query: its where clause gives the search's parameters, as LinqToTwitter reads them.
	class SearchQuery : IQueryable<Search>, IQueryProvider
	{
		public SearchQuery(Expression expression)
		{
			Expression = expression ?? Expression.Constant(this);
		}

		public Type ElementType => typeof(Search);
		public Expression Expression { get; }
		public IQueryProvider Provider => this;

		public IQueryable<TElement> CreateQuery<TElement>(Expression expression) => (IQueryable<TElement>)new SearchQuery(expression);
		public IQueryable CreateQuery(Expression expression) => new SearchQuery(expression);
		public TResult Execute<TResult>(Expression expression) => throw new NotSupportedException();
		public object Execute(Expression expression) => throw new NotSupportedException();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

		public IEnumerator<Search> GetEnumerator()
		{
			var search = new Search();
			foreach (var condition in Conditions(Expression))
			{
				var value = Expression.Lambda(condition.Right).Compile().DynamicInvoke();
				typeof(Search).GetProperty(((MemberExpression)condition.Left).Member.Name).SetValue(search, value);
			}
			var file = Environment.GetEnvironmentVariable("CYTAZO_STATUSES_FILE");
			var statuses = file == null || !File.Exists(file) ? new List<Status>()
				: JsonSerializer.Deserialize<List<Status>>(File.ReadAllText(file), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
			search.Statuses = statuses
				.Where(s => s.Text != null && s.Text.IndexOf(search.Query ?? "", StringComparison.OrdinalIgnoreCase) >= 0)
				.OrderByDescending(s => s.CreatedAt)
				.Take(search.Count)
				.Select(s => { s.RetweetedStatus = s.RetweetedStatus ?? new Status(); return s; })
				.ToList();
			return new List<Search> { search }.GetEnumerator();
		}

		// The "tweet.Property == value" comparisons of the where clauses.
		static IEnumerable<BinaryExpression> Conditions(Expression expression)
		{
			switch (expression)
			{
				case MethodCallExpression call:
					return call.Arguments.SelectMany(Conditions);
				case UnaryExpression quote:
					return Conditions(quote.Operand);
				case LambdaExpression lambda:
					return Conditions(lambda.Body);
				case BinaryExpression both when both.NodeType == ExpressionType.AndAlso:
					return Conditions(both.Left).Concat(Conditions(both.Right));
				case BinaryExpression equal when equal.NodeType == ExpressionType.Equal && equal.Left is MemberExpression member && member.Expression is ParameterExpression:
					return new[] { equal };
				default:
					return Enumerable.Empty<BinaryExpression>();
			}
		}
	}
}
