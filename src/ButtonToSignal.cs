/*
 * When ButtonPress is called, dispatches each listed Signal in order through the Dispather
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;
public class ButtonToSignal : MonoBehaviour {
	[SerializeField]
	List <Signal>	_signals;

	public	void	ButtonPress()
	{
		for (int  i = 0; i < _signals.Count; i ++) {
			Singleton<Dispather>.GetInstance().Signal.Dispatch(_signals[i]);
		}
	}

}
