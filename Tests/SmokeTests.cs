/*
 * Checks that the loading bar fills from empty over about a second, then hands over to gameplay
 * showing zero points.
 */
using Xunit;

public class SmokeTests
{
	[Fact]
	public void LoadingBarLeadsIntoGameplay()
	{
		using var game = new Game(toGameplay: false);
		Assert.Contains("image LoadingBar: loading_bar fill 0.00", game.Screen);
		game.Wait(.5f);
		Assert.InRange(Game.Find<UnityEngine.UI.Image>().fillAmount, .45f, .55f);
		game.Wait(.6f);
		Assert.NotNull(Game.Find<GameplayManager>());
		Assert.Contains("text Points: 0", game.Screen);
	}
}
