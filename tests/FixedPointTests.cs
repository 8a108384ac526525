/*
 * Checks gameSystem's fixed-point helpers, where 4096 stands for 1.0, with each test on a fresh
 * component.
 */
using UnityEngine;
using Xunit;

// Rules of the fixed-point maths (4096 = 1.0) that movement and targeting rest on.
public class FixedPointTests
{
	static gameSystem make_game()
	{
		StandIn.reset();
		return new GameObject().AddComponent<gameSystem>();
	}

	[Fact]
	public void fix_mul_and_fix_div_use_4096_as_one()
	{
		gameSystem gs = make_game();
		// 2.0 times 2.0: 8192 * 8192 / 4096 = 16384, which is 4.0.
		Assert.Equal(4 * 4096, gs.fix_mul(2 * 4096, 2 * 4096));
		// Raw integers give a fraction of one: 1 / 2 comes back as 2048.
		Assert.Equal(4096 / 2, gs.fix_div(1, 2));
	}

	[Theory]
	[InlineData(10, 0, 0)]
	[InlineData(0, 10, 1024)]
	[InlineData(-10, 0, 2048)]
	[InlineData(0, -10, 3072)]
	[InlineData(10, 10, 512)]
	public void search_deg4096_gives_the_direction_in_4096ths_of_a_turn(int dx, int dy, int expected)
	{
		gameSystem gs = make_game();
		// A tolerance of 8 out of 4096 is about 0.7 degrees.
		Assert.InRange(gs.search_deg4096(0, 0, dx, dy), expected - 8, expected + 8);
	}
}
