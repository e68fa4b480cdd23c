/*
 * Runs an IEnumerator as a Unity coroutine on the owner and keeps its latest yielded value in
 * Result, readable after yielding on Coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CoroutineWithData
{
	public Coroutine Coroutine { get; private set; }
	public object Result;
	private IEnumerator Target;

	public CoroutineWithData( MonoBehaviour owner, IEnumerator target )
	{
		this.Target = target;
		Coroutine = owner.StartCoroutine( Run() );
	}

	private IEnumerator Run()
	{
		while ( Target.MoveNext() )
		{
			Result = Target.Current;
			yield return Result;
		}
	}
}
