// Stand-in for the Facebook SDK (Facebook.Unity), which can't be had here: Init, login, feed share
// and app events, each answering from what it was given and printing it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		string RawResult { get; }
	}

	public interface ILoginResult : IResult { }

	public interface IShareResult : IResult { }

	/// <summary>
	/// Error is never set and Cancelled stays false here, so every login and share succeeds; the
	/// Facebook SDK can report both.
	/// </summary>
	class Result : ILoginResult, IShareResult
	{
		public string Error { get; }
		public bool Cancelled { get; }
		public string RawResult { get; set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get; private set; }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
		{
			IsInitialized = true;
			Console.WriteLine("FB.Init");
			onInitComplete();
		}

		public static void ActivateApp() { Console.WriteLine("FB.ActivateApp"); }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			IsLoggedIn = true;
			callback(new Result { RawResult = "logged in, granted: " + string.Join(",", permissions) });
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			callback(new Result { RawResult = "posted: " + string.Join(" | ", link, linkName, linkCaption, linkDescription, picture) });
		}

		/// <summary>
		/// valueToSum is ignored here.
		/// </summary>
		public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
		{
			Console.WriteLine("FB.LogAppEvent " + logEvent + " " + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value)));
		}
	}
}
