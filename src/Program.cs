/*
 * Runs the game loop and disposes the window when Run returns.
 */
namespace SpinningPyramid {
	static class Program {
		static void Main(string[] args) {
			using (var game = new GameWindow()) {
				game.Run();
			}
		}
	}
}
