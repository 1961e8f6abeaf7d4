// Stand-in for Xam.Plugin.ExternalMaps: instead of opening the maps app it records and prints where it was asked to navigate.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.ExternalMaps.Abstractions;

namespace Plugin.ExternalMaps.Abstractions
{
	public enum NavigationType
	{
		Default,
		Walking,
		Driving
	}

	public interface IExternalMaps
	{
		Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType);
	}

	public class NavigationRequest
	{
		public string Name { get; set; }
		public double Latitude { get; set; }
		public double Longitude { get; set; }
		public NavigationType NavigationType { get; set; }
	}
}

namespace Plugin.ExternalMaps
{
	public static class CrossExternalMaps
	{
		public static IExternalMaps Current { get; } = new ExternalMapsImplementation();
	}

	public class ExternalMapsImplementation : IExternalMaps
	{
		/// <summary>
		/// This is not part of the plugin: every call appends a request and nothing clears the
		/// list, so it holds the requests of all tests in the process.
		/// </summary>
		public static List<NavigationRequest> Requests { get; } = new List<NavigationRequest>();

		public Task<bool> NavigateTo(string name, double latitude, double longitude, NavigationType navigationType)
		{
			lock (Requests)
				Requests.Add(new NavigationRequest { Name = name, Latitude = latitude, Longitude = longitude, NavigationType = navigationType });
			Console.WriteLine($"[ExternalMaps] navigate to {name} ({latitude}, {longitude}) {navigationType}");
			return Task.FromResult(true);
		}
	}
}
