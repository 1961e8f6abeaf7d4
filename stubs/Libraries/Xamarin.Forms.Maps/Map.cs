// Stand-in for Xamarin.Forms.Maps (Map, Pin, Position, MapSpan, Distance): the map control keeps its pins and region in memory.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
	public enum MapType
	{
		Street,
		Satellite,
		Hybrid
	}

	public enum PinType
	{
		Generic,
		Place,
		SavedPin,
		SearchResult
	}

	public class Map : View
	{
		public IList<Pin> Pins { get; } = new ObservableCollection<Pin>();
		public MapType MapType { get; set; }
		public bool IsShowingUser { get; set; }
		public MapSpan VisibleRegion { get; private set; }

		public void MoveToRegion(MapSpan mapSpan)
		{
			// VisibleRegion takes the requested span at once; in Xamarin.Forms.Maps the renderer
			// sets it only after the native map has moved.
			VisibleRegion = mapSpan;
			OnPropertyChanged(nameof(VisibleRegion));
		}
	}

	public class Pin
	{
		public string Label { get; set; }
		public string Address { get; set; }
		public Position Position { get; set; }
		public PinType Type { get; set; }
	}

	public struct Position
	{
		public Position(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public struct Distance
	{
		public Distance(double meters)
		{
			Meters = meters;
		}

		public double Meters { get; }
		public double Kilometers => Meters / 1000;

		public static Distance FromMeters(double meters) => new Distance(meters);
		public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
	}

	public class MapSpan
	{
		const double KilometersPerDegree = 111.32;

		public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
		{
			Center = center;
			// Degrees are stored as given, even infinite longitude near a pole; Xamarin.Forms.Maps
			// clamps them to a small minimum and to at most 90 and 180.
			LatitudeDegrees = latitudeDegrees;
			LongitudeDegrees = longitudeDegrees;
		}

		public Position Center { get; }
		public double LatitudeDegrees { get; }
		public double LongitudeDegrees { get; }

		// A span reaching radius from center in every direction.
		public static MapSpan FromCenterAndRadius(Position center, Distance radius)
		{
			var latitudeDegrees = 2 * radius.Kilometers / KilometersPerDegree;
			var longitudeDegrees = latitudeDegrees / Math.Cos(center.Latitude * Math.PI / 180);
			return new MapSpan(center, latitudeDegrees, longitudeDegrees);
		}
	}
}
