/*
 * Keeps a circular doubly linked list of receivers anchored at one shared sentinel. Update, polled
 * by the caller, runs every registered callback once whenever the screen size differs from the
 * last size it saw.
 */
using UnityEngine;

public class ScreenChangeReciever {

	private static ScreenChangeReciever s_sentinel;

	public ScreenChangeReciever Next;
	public ScreenChangeReciever Prev;

	public delegate void ChangedCallback();
	private ChangedCallback Callback;

	public ScreenChangeReciever() {
	}

	public static ScreenChangeReciever Sentinel {
		get {
			if(s_sentinel == null) {
				s_sentinel = new ScreenChangeReciever();
				s_sentinel.Next = s_sentinel;
				s_sentinel.Prev = s_sentinel;
			}
			return s_sentinel;
		}
	}

	public void Register(ChangedCallback callback) {
		// A null callback or a second Register call is ignored; the receiver goes right after the
		// sentinel, so newer receivers run first.
		if(callback != null && Callback == null) {
			Callback = callback;

			Prev = Sentinel;
			Next = Sentinel.Next;

			Sentinel.Next.Prev = this;
			Sentinel.Next = this;
		}
	}

	public void UnRegister() {
		if(Callback != null) {
			Next.Prev = Prev;
			Prev.Next = Next;

			Prev = null;
			Next = null;

			Callback = null;
		}
	}

	static int prevWidth;
	static int prevHeight;
	public static bool Update() {
		// Both fields start at zero, so the first call fires all callbacks unless the screen is
		// zero by zero.
		if(prevWidth != Screen.width || prevHeight != Screen.height) {
			prevWidth = Screen.width;
			prevHeight = Screen.height;
			// Next is taken before each call, so a callback may unregister its own instance.
			for(ScreenChangeReciever c = Sentinel.Next, next; c != Sentinel; c = next) {
				next = c.Next;
				c.Callback();
			}
			return true;
		}
		return false;
	}
}
