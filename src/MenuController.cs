/*
 * Builds a hierarchical state machine with wait and play states under the root and over nested
 * inside play, then starts it. Posting Play moves wait to over, and posting Wait moves over back
 * to wait. The entry and exit handlers have no body.
 */
using UnityEngine;
using bbHsmFramework;

public class MenuController : MonoBehaviour 
{
	private Hsm menuHsm;

	private void Awake()
	{
		menuHsm = new Hsm("GameHSM");

		IState root = menuHsm.Root;
		IState wait = root.CreateState("wait", WaitEnter, WaitExit);
		IState play = root.CreateState("play", PlayEnter, PlayExit);
		IState over = play.CreateState("over", OverEnter, OverExit);

		// Wait transitions
		wait.CreateTransition(GameSignals.Play, over);

		// Over transitions
		over.CreateTransition(GameSignals.Wait, wait);
		
		menuHsm.Start();
	}

	private void Update()
	{
	}
	
	/// <summary>
	/// Each handler forwards one message as a signal to the state machine.
	/// </summary>
	private void HandlePlay(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Play);
	}		
	
	private void HandleWait(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Wait);
	}		
	
	private void HandleBowl(MessageSignal message)
	{
		menuHsm.Post(GameSignals.Bowl);
	}		

	private void WaitEnter()
	{
	}
	
	private void WaitExit()
	{
	}
	
	private void PlayEnter()
	{
	}
	
	private void PlayExit()
	{
	}
		
	private void OverEnter()
	{
	}
	
	private void OverExit()
	{
	}
	
	private void OverBowl()
	{
	}
	
	public class MenuPage
	{

	}
}
