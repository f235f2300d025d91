/*
 * Saves and loads values of one type in the app's local folder through a pluggable stream
 * serializer, and swallows every storage error, so callers get a default value or nothing back. A
 * location tracker creates a geolocator when Tracking is switched on, fetches one position on a
 * worker thread, then keeps the newest position from movement events; readers only ever see that
 * cached value. A report builder stamps a new trail with one UTC timestamp, the local offset in
 * seconds, the UI culture and the connection type, and leaves its event list empty. XML helpers
 * find a direct child by local name and read an optional attribute, and attributes carry access
 * and log flags for message contracts.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Windows.Storage;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Geolocation;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;
namespace Serialization {
	/// <summary>
	/// Holds only the serializer and resolves the local folder on every call, so file names are
	/// always relative to that folder.
	/// </summary>
	internal class SerializingStore<T>: IStorage<T> {
		private readonly IStreamSerializer<T> streamSerializer;

		public SerializingStore([global::App.Sessions.NotNull] IStreamSerializer<T> serializer) {
			if(serializer == null) {
				throw new System.ArgumentNullException(Resources.ErrorMessages.Text52);
			}
			streamSerializer = serializer;
		}

		/// <summary>
		/// A missing file makes GetFileAsync throw, and the empty catch turns that into a no-op, so
		/// deleting the same name twice does no harm.
		/// </summary>
		public async System.Threading.Tasks.Task DeleteFileAsync(string fileName) {
			try {
				var storageFile = await Windows.Storage.ApplicationData.Current.LocalFolder.GetFileAsync(fileName);
				if (storageFile != null)
					await storageFile.DeleteAsync();
			}
			catch {
			}
		}

		public async System.Threading.Tasks.Task SaveAsync(string fileName, T value) {
			try {
				var folder = Windows.Storage.ApplicationData.Current.LocalFolder;
				
				// ReplaceExisting starts the file empty, so a shorter value leaves no old bytes
				// behind. Failures are dropped, so the caller cannot tell whether the value was
				// written.
				using(var streamForWrite = await folder.OpenStreamForWriteAsync(fileName,Windows.Storage.CreationCollisionOption.ReplaceExisting)) {
					streamSerializer.Write(streamForWrite, value);
				}
			}
			catch {
			}
		}

		public async System.Threading.Tasks.Task<T> LoadAsync(string fileName) {
			try {
				var folder = Windows.Storage.ApplicationData.Current.LocalFolder;

				// The serializer must finish reading inside the using block, because the stream is
				// disposed as soon as Read returns.
				using(var streamForRead = await folder.OpenStreamForReadAsync(fileName)) return streamSerializer.Read(streamForRead);
			}
			catch {
			}

			// Reached when the file is missing or reading throws, so a missing file looks the same
			// as a stored default value.
			return default(T);
		}
	}

	internal class ProductInfo {
		private System.Version appVersion;

		private string label;

		public System.Version AppVersion {
			get {
				return appVersion;
			}
			set {
				appVersion = value;
			}
		}

		public string Label {
			get {
				return label;
			}
			set {
				label = value;
			}
		}
	}

	internal class ErrorInfo : System.EventArgs {
		private System.Exception error;

		public ErrorInfo([global::App.Sessions.NotNull] System.Exception exception) {
			if(exception == null) {
				throw new System.ArgumentNullException(Resources.ErrorMessages.Text53);
			}
			this.Error = exception;
		}

		public System.Exception Error {
			get {
				return error;
			}
			set {
				error = value;
			}
		}
	}

	internal class LocationTracker: LocationProvider {
		/// <summary>
		/// GetGeopositionAsync accepts a cached fix up to 30 minutes old and waits at most 30
		/// seconds for a fresh one.
		/// </summary>
		private readonly System.TimeSpan maximumAge = System.TimeSpan.FromMinutes(30);
		private readonly System.TimeSpan timeout = System.TimeSpan.FromSeconds(30);
		/// <summary>
        /// Минимальное смещение в метрах при котором будет возникать событие о смене геолокации
        /// </summary>
        /// <value>
        /// Значение в метрах. Значение по умолчанию: 1000 метров.
        /// </value>
        private const int MovementThresholdMeters = 1000;
		private Windows.Devices.Geolocation.Geolocator geolocator;

		private Snapshot.GeoPosition position;

		private bool tracking;

		/// <summary>
		/// The setter acts only on a real change, so setting true twice never creates a second
		/// geolocator.
		/// </summary>
		public bool Tracking {
			get {
				return tracking;
			}
			set {
				if(value != tracking) {
					tracking = value;
					if(tracking) {
						this.StartTracking();
					}
					else {
						this.StopTracking();
					}
				}
			}
		}

		/// <summary>
		/// Because this is async void, the Tracking setter returns before any position exists.
		/// Accuracy and threshold are set before the first request, and PositionChanged is
		/// subscribed only after the initial refresh has finished or failed, and only while this
		/// geolocator is still the tracking one.
		/// </summary>
		private async void StartTracking() {
			var locator = geolocator = new Windows.Devices.Geolocation.Geolocator();
			// The same 1000 is used for desired accuracy and movement threshold, so events come
			// only after a move of about a kilometre.
			geolocator.DesiredAccuracyInMeters = MovementThresholdMeters;
			geolocator.MovementThreshold = MovementThresholdMeters;

			// Task.Run with a Func<Task> unwraps the inner task, so this await waits for the
			// refresh itself.
			await System.Threading.Tasks.Task.Run(new System.Func<System.Threading.Tasks.Task>(this.RunRefreshPositionAsync));

			// Tracking may have been switched off, or off and on again, during the refresh.
			if(geolocator == locator)
				geolocator.PositionChanged += new Windows.Foundation.TypedEventHandler<Windows.Devices.Geolocation.Geolocator, Windows.Devices.Geolocation.PositionChangedEventArgs>(this.OnPositionChanged);
		}

		private async System.Threading.Tasks.Task RefreshPositionAsync() {
			try {
				// If access is denied or the call times out, the catch keeps the previous
				// position, which is still null right after start.
				var geoposition = await geolocator.GetGeopositionAsync(maximumAge, timeout);
				var coords = geoposition.Coordinate;
				if(tracking) // a fix that arrives after the stop must not bring the position back
					position = new Snapshot.GeoPosition(coords);
			}
			catch {
			}
		}

		/// <summary>
		/// Clearing position makes GetPositionAsync return null until tracking starts again.
		/// </summary>
		private void StopTracking() {
			geolocator.PositionChanged -= this.OnPositionChanged;
			geolocator = null;
			position = null;
		}

		/// <summary>
		/// Returns the cached snapshot without asking the device, so the result is null until the
		/// first fix arrives.
		/// </summary>
		public async System.Threading.Tasks.Task<Snapshot.GeoPosition> GetPositionAsync() {
			return position;
		}

		private System.Threading.Tasks.Task RunRefreshPositionAsync() {
			return this.RefreshPositionAsync();
		}

		private void OnPositionChanged(Windows.Devices.Geolocation.Geolocator locator, Windows.Devices.Geolocation.PositionChangedEventArgs args) {
			var coordinates = args.Position.Coordinate;
			position = new Snapshot.GeoPosition(coordinates);
		}
	}
}
namespace App.Sessions {
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    public sealed class MarkerAttribute: Attribute {
		
    }
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = false, Inherited = true)]
    public sealed class NotNullAttribute: Attribute {
		
    }
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class MessageContractAttribute: Attribute {

        /// <summary>
        /// Every constructor ends in the two-argument one. The defaults are AllAccess and
        /// LogFlags.None.
        /// </summary>
        public MessageContractAttribute()
            : this(AccessFlags.AllAccess, LogFlags.None) {

        }

        public MessageContractAttribute(AccessFlags flags)
            : this(flags, LogFlags.None) {

        }
        public MessageContractAttribute(LogFlags level)
            : this(AccessFlags.AllAccess, level) {

        }
        public MessageContractAttribute(AccessFlags flags, LogFlags level) {

            this.Scope = flags;
            this.Level = level;
        }

        public AccessFlags Scope {
            get {
                return scope;
            }
            private set {
                scope = value;
            }
        }


        public LogFlags Level {
            get {
                return level;
            }
            private set {
                level = value;
            }
        }

        private AccessFlags scope;

        private LogFlags level;
    }

    internal static class XmlHelpers {
        [Marker]
		public static System.Xml.Linq.XElement FindChildElement(System.Xml.Linq.XContainer container, string localName) {
			if(container == null) {
				throw new System.ArgumentNullException(Resources.ErrorMessages.Text54);
			}
			return container.Elements().FirstOrDefault(new System.Func<System.Xml.Linq.XElement, bool>((element => element.Name.LocalName == localName)));
		}

		/// <summary>
		/// The string becomes a name with no namespace, and a missing attribute gives null instead
		/// of an exception.
		/// </summary>
		public static System.String GetAttributeValue(System.Xml.Linq.XElement element, System.String attributeName) {
			if (element == null) {
				throw new System.ArgumentNullException(Resources.ErrorMessages.Text55);
			}

			var value = element.Attribute(attributeName);
			return (value != null) ? value.Value : null;
		}
	}

	[MessageContract]
	internal class TelemetryBuilder: global::Serialization.IItemProvider {
		private readonly global::Serialization.Records.IDocumentSource networkInfoProvider;
		private readonly global::Serialization.Records.ConfigRepository configRepository;
		/// <summary>
		/// Both dependencies are checked here, so BuildReportAsync never meets a null.
		/// </summary>
		public TelemetryBuilder([NotNull] global::Serialization.Records.IDocumentSource networkInfoProvider, [NotNull] global::Serialization.Records.ConfigRepository configRepository) {
			if(networkInfoProvider == null) {
				throw new System.ArgumentNullException(Resources.ErrorMessages.Text56);
			}
			if(configRepository == null) {
				throw new System.ArgumentNullException(Resources.ErrorMessages.Text21);
			}
			this.networkInfoProvider=networkInfoProvider;
			this.configRepository=configRepository;
		}

		public async System.Threading.Tasks.Task<global::Serialization.Snapshot.Trail> BuildReportAsync() {
			// The time is read once, so TrailId and the segment's Timestamp.Timestamp always hold the same value.
			// The offset in seconds comes from the same moment: +03:00 gives 10800 and -05:30
			// gives -19800.
			var time = System.DateTimeOffset.Now;
			var utcTimestamp = global::Serialization.Records.TimeConverter.ToTimestamp(time.UtcDateTime);
			var result = new global::Serialization.Snapshot.Trail { TrailId=utcTimestamp };
			result.Segment = new global::Serialization.Snapshot.Trail.SegmentInfo {
				Name=global::Serialization.Records.CultureFormatter.Format(System.Globalization.CultureInfo.CurrentUICulture),
				Metric=this.networkInfoProvider.GetConnectionType(),
				Timestamp=new global::Serialization.Message {
					Timestamp=utcTimestamp,
					UtcOffset=(int)time.Offset.TotalSeconds
				}
			};
			// The list starts empty, and events are added to the returned trail later.
			result.Events = new System.Collections.Generic.List<global::Serialization.Snapshot.Trail.Event>();
			return result;
		}

		public async System.Threading.Tasks.Task SendReportAsync(global::Serialization.Snapshot.Trail trail) {
		}
	}
}
