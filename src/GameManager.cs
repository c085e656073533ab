/*
 * Keeps the current game state, reachable through the Instance set in Awake; assigning a new
 * GameState stores it before raising GameStateChanged, and assigning the current one raises
 * nothing.
 */
using UnityEngine;
using System;

public enum GameState { Prepare, Playing, GameOver }

public class GameManager : MonoBehaviour {

	public static GameManager Instance = null;

	// Raised with (newState, oldState) when the state changes.
	public static event Action<GameState, GameState> GameStateChanged;

	private GameState gameState = GameState.Prepare;

	public GameState GameState
	{
		get { return gameState; }
		set
		{
			if (value == gameState)
				return;
			GameState oldState = gameState;
			gameState = value;
			if (GameStateChanged != null)
				GameStateChanged (value, oldState);
		}
	}

	void Awake()
	{
		Instance = this;
	}
}
