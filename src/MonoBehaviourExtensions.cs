using System;
using System.Collections;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Runs web requests and delayed actions as coroutines of the behaviour they are called on, so they
/// stop with it.
/// </summary>
public static class MonoBehaviourExtensions
{
	#region Extension Methods

	/// <summary>
	/// Calls back with the finished request, or with its error text when it failed.
	/// </summary>
	public static Coroutine Request(this MonoBehaviour behaviour, WWW request, Action<WWW> callback, Action<string> errback)
	{
		return behaviour.StartCoroutine(AwaitRequest(request, callback, errback));
	}

	public static Coroutine RequestText(this MonoBehaviour behaviour, WWW request, Action<string> callback, Action<string> errback)
	{
		return behaviour.Request(request, finished => callback(finished.text), errback);
	}

	/// <summary>
	/// Calls back with the response parsed as XML; a failed request or a response that does not parse
	/// reaches the errback as an exception.
	/// </summary>
	public static Coroutine RequestXml(this MonoBehaviour behaviour, WWW request, Action<XDocument> callback, Action<Exception> errback)
	{
		return behaviour.Request(request,
			finished =>
			{
				XDocument document;
				try
				{
					document = XDocument.Parse(finished.text);
				}
				catch (Exception exception)
				{
					errback(exception);
					return;
				}
				callback(document);
			},
			error => errback(new Exception(error)));
	}

	public static Coroutine AfterFrame(this MonoBehaviour behaviour, Action action)
	{
		return behaviour.StartCoroutine(AwaitFrame(action));
	}

	public static Coroutine AfterSeconds(this MonoBehaviour behaviour, float seconds, Action action)
	{
		return behaviour.StartCoroutine(AwaitSeconds(seconds, action));
	}

	#endregion

	#region Coroutines

	private static IEnumerator AwaitRequest(WWW request, Action<WWW> callback, Action<string> errback)
	{
		yield return request;
		if (string.IsNullOrEmpty(request.error))
		{
			callback(request);
		}
		else
		{
			errback(request.error);
		}
	}

	private static IEnumerator AwaitFrame(Action action)
	{
		yield return null;
		action();
	}

	private static IEnumerator AwaitSeconds(float seconds, Action action)
	{
		yield return new WaitForSeconds(seconds);
		action();
	}

	#endregion
}
