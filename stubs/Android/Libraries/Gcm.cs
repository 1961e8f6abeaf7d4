// Stands in for the GCM client (namespace Gcm): registration and messages reach the app's receiver and service as GCM's broadcasts would.
//
// Host view: deliver a push message as GCM does, e.g.
//   Forms.Context.SendBroadcast(new Intent(GcmClient.ActionReceive).PutExtra("message", "Hello"));
// GcmClient.GetRegistrationId(context) is the current registration id ("" when unregistered).
using System;
using Android.App;
using Android.Content;

namespace Gcm
{
	public static class GcmClient
	{
		public const string ActionReceive = "com.google.android.c2dm.intent.RECEIVE";
		public const string ActionRegistration = "com.google.android.c2dm.intent.REGISTRATION";

		static string _registrationId;

		// The stand-in device has Google Play services.
		public static void CheckDevice(Context context)
		{
		}

		// The stand-in reads no manifest: the receiver's [IntentFilter]s are what routes GCM's broadcasts.
		public static void CheckManifest(Context context)
		{
		}

		// GCM answers with a registration broadcast carrying the id (the same id while registered).
		public static void Register(Context context, params string[] senderIds)
		{
			_registrationId = _registrationId ?? "gcm-" + Guid.NewGuid().ToString("N");
			context.SendBroadcast(new Intent(ActionRegistration).PutExtra("registration_id", _registrationId));
		}

		public static void UnRegister(Context context)
		{
			var id = _registrationId;
			_registrationId = null;
			context.SendBroadcast(new Intent(ActionRegistration).PutExtra("unregistered", id));
		}

		public static string GetRegistrationId(Context context) => _registrationId ?? "";
	}

	// Hands each GCM broadcast to the app's GCM service.
	public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase
	{
		public override void OnReceive(Context context, Intent intent)
			=> context.StartService(intent.SetClass(context, typeof(TService)));
	}

	public abstract class GcmServiceBase : IntentService
	{
		protected GcmServiceBase(params string[] senderIds)
		{
			SenderIds = senderIds;
		}

		public string[] SenderIds { get; }

		protected override void OnHandleIntent(Intent intent)
		{
			var context = ApplicationContext;
			var extras = intent.Extras;
			if (intent.Action == GcmClient.ActionReceive)
				OnMessage(context, intent);
			else if (extras == null || intent.Action != GcmClient.ActionRegistration)
				return;
			else if (extras.ContainsKey("error") && !OnRecoverableError(context, extras.GetString("error")))
				OnError(context, extras.GetString("error"));
			else if (extras.ContainsKey("unregistered"))
				OnUnRegistered(context, extras.GetString("unregistered"));
			else if (extras.ContainsKey("registration_id"))
				OnRegistered(context, extras.GetString("registration_id"));
		}

		protected abstract void OnRegistered(Context context, string registrationId);
		protected abstract void OnUnRegistered(Context context, string registrationId);
		protected abstract void OnMessage(Context context, Intent intent);
		protected abstract void OnError(Context context, string errorId);

		protected virtual bool OnRecoverableError(Context context, string errorId) => true;
	}
}
