/// <summary>
/// Named phases of the game, running from Ready through GameOver.
/// </summary>
public enum GameState
{
	Ready,
	Normal,
	Touching,
	Fading,
	Falling,
	Shuffling,
	GameOver
}
