using System.Reflection;
using UnityEngine;
using Xunit;

// J18 the town shop of Ardel and J12 the point shop of its merchant: the gold and points rules.
public class ShopTests
{
	// 0 Potion (20 GOLD), 25 Phoenix Down (150 GOLD; 3 for 50 LCP), 10 Elixir (100 LCP), 214 Sapphire (300 LCP, one)
	const int POTION = 0, PHOENIX = 25, ELIXIR = 10, SAPPHIRE = 214, OLD_KEY = 264;
	const int PLUS1 = 610, COUNT_Y = 251;

	static int gold(Run run) => (int)Run.call(run.host.game, "sint_get", run.app, run.app.scr_hensu, 308);
	static int points(Run run) => (int)Run.call(run.host.game, "sint_get", run.app, run.app.kakin_hensu, 0);
	static int have(Run run, int item) => item < 264 ? run.app.scr_flg[660 + item] : run.app.scr_flg[600 + item - 264];

	static void tap(Run run, int x, int y, int wait = 3)
	{
		run.host.tap(x, y);
		run.frames(wait);
	}

	// cell n of the shop list; the count window's Buy/Sell button
	static void cell(Run run, int n) => tap(run, 149 + n % 7 * 110, 124 + n / 7 * 110);
	static int cell_of(Run run, int item) => System.Array.IndexOf(run.app.shop_item_list, (short)item, 0, run.app.mnuMax);
	static void confirm(Run run) => tap(run, 743, 359);

	// talks to the shopkeeper (from a step away) and answers 0 Buy or 1 Sell
	static void open_shop(Run run, int answer)
	{
		run.walk(10, 7);
		run.walk(11, 6);
		run.answer(answer);
		run.read();
		run.until(() => run.app.scr_hensu[301] != 0 && run.host.buttons().Contains("12["));
	}

	// talks to the merchant (the point shop), up to its menu
	internal static void open_point_menu(Run run)
	{
		run.walk(13, 5);
		run.walk(13, 2);
		for (int i = 0; i < 10 && run.app.scr_hensu[277] != 8; i++)	// the message, then its shop request
		{
			run.frames(6);
			if (run.app.scr_msg_wait == 1) run.host.tap(480, 300);
		}
		run.until(() => run.host.text().Contains("Use LCP to get item."), 10);
		tap(run, 480, 460, 15);	// OK: the first visit's notice
	}

	// the merchant's item list
	static void open_point_shop(Run run)
	{
		open_point_menu(run);
		tap(run, 480, 120, 15);	// Purchase Items
		tap(run, 480, 360, 15);	// Proceed to Shop Screen
		tap(run, 480, 310, 15);	// Purchase Items
		run.until(() => run.host.text().Contains("Purchase Special Items"), 10);
	}

	[Fact]
	public void the_shopkeeper_sells_for_gold_and_refuses_what_the_party_cannot_pay()
	{
		using (Run run = Run.new_game())
		{
			open_shop(run, 0);
			Assert.Contains("Buy Items", run.host.text());
			Assert.Equal(300, gold(run));
			int potions = have(run, POTION);

			cell(run, 0);	// Potion
			Assert.Contains("Buy how many ?", run.host.text());
			tap(run, PLUS1, COUNT_Y);
			Assert.Contains("Total 40 GOLD", run.host.text());
			confirm(run);
			Assert.Equal(260, gold(run));
			Assert.Equal(potions + 2, have(run, POTION));

			cell(run, 3);	// Phoenix Down: one is affordable, two are not
			Assert.DoesNotContain(" 14[", " " + run.host.buttons());
			tap(run, PLUS1, COUNT_Y);
			Assert.Contains("Total 150 GOLD", run.host.text());
			confirm(run);
			Assert.Equal(110, gold(run));
			Assert.Equal(1, have(run, PHOENIX));
			Assert.Equal(190, (int)Run.call(run.host.game, "sint_get", run.app, run.app.scr_hensu, 1005));	// Gold Spent

			cell(run, 3);	// 110 GOLD left: refused
			run.frames(10);
			Assert.DoesNotContain("Buy how many", run.host.text());
			Assert.Equal(110, gold(run));
			Assert.Equal(1, have(run, PHOENIX));

			tap(run, 30, 30);	// BACK
			run.until(run.idle);
		}
	}

	[Fact]
	public void selling_pays_half_the_price_and_nothing_passes_99_or_sells_without_a_price()
	{
		using (Run run = Run.new_game())
		{
			run.app.scr_flg[660 + POTION] = 98;
			run.app.scr_flg[600] = 1;	// the Old Key
			open_shop(run, 0);
			cell(run, 0);
			Assert.DoesNotContain(" 14[", " " + run.host.buttons());	// no +1 past 99
			confirm(run);
			Assert.Equal(99, have(run, POTION));
			cell(run, 0);	// 99 held: refused
			Assert.DoesNotContain("Buy how many", run.host.text());
			Assert.Equal(280, gold(run));
			tap(run, 30, 30);
			run.until(run.idle);

			open_shop(run, 1);
			Assert.Contains("Sell Inventory", run.host.text());
			cell(run, cell_of(run, OLD_KEY));	// no price: refused
			Assert.DoesNotContain("Sell how many", run.host.text());
			cell(run, cell_of(run, POTION));
			tap(run, PLUS1, COUNT_Y);
			Assert.Contains("Total 20 GOLD", run.host.text());	// 2 at half of 20
			confirm(run);
			Assert.Equal(300, gold(run));
			Assert.Equal(97, have(run, POTION));
			Assert.Equal(1, have(run, OLD_KEY));
		}
	}

	[Fact]
	public void the_merchant_sells_for_points_only_once_bought_points_are_credited()
	{
		using (Run run = Run.new_game())
		{
			try
			{
				open_point_shop(run);
				cell(run, 0);	// Elixir, 100 LCP: refused with none
				Assert.DoesNotContain("Purchase how many?", run.host.text());
				Assert.Equal(0, have(run, ELIXIR));

				tap(run, 30, 30, 15);	// back to Purchase Items / End Shopping
				tap(run, 480, 400, 15);	// End Shopping
				tap(run, 480, 400, 15);
				Binding.point_add = 500;	// the store has points paid for
				tap(run, 480, 240, 15);	// Purchase Points
				tap(run, 480, 240, 15);
				tap(run, 480, 460, 15);	// Yes: the save screen first
				tap(run, 480, 460, 15);
				tap(run, 480, 160, 15);	// DATA.1
				tap(run, 480, 160, 15);
				tap(run, 312, 292, 15);	// Yes
				tap(run, 480, 300, 30);	// the purchase
				Assert.Equal(500, points(run));

				tap(run, 480, 120, 15);	// Purchase Items
				tap(run, 480, 120, 15);
				tap(run, 480, 360, 15);
				tap(run, 480, 310, 15);
				run.until(() => run.host.text().Contains("Purchase Special Items 500LCP"), 10);
				cell(run, 0);
				Assert.Contains("Total 100 LCP", run.host.text());
				confirm(run);
				Assert.Equal(400, points(run));
				Assert.Equal(1, have(run, ELIXIR));

				// still behind the tamper check: not verified
				object shared = run.host.game.GetType().GetField("shared_data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(run.host.game);
				Assert.NotEqual(0, shared.GetType().GetField("crack_flg").GetValue(shared));
			}
			finally
			{
				Binding.point_add = 0;
			}
		}
	}

	[Fact]
	public void point_items_come_in_their_steps_up_to_their_limit()
	{
		using (Run run = Run.new_game())
		{
			Run.call(run.host.game, "kakin_point_set", run.app, 450);	// as a paid purchase credits them
			open_point_shop(run);
			cell(run, 1);	// Phoenix Down: 3 for 50
			Assert.Contains("Total 50 LCP", run.host.text());
			tap(run, PLUS1, COUNT_Y);
			Assert.Contains("Total 100 LCP", run.host.text());
			confirm(run);
			Assert.Equal(6, have(run, PHOENIX));
			Assert.Equal(350, points(run));

			cell(run, 2);	// Sapphire: one at most
			Assert.DoesNotContain(" 14[", " " + run.host.buttons());
			confirm(run);
			Assert.Equal(1, have(run, SAPPHIRE));
			Assert.Equal(50, points(run));
			cell(run, 2);
			Assert.DoesNotContain("Purchase how many?", run.host.text());
			cell(run, 0);	// Elixir: 100 LCP, 50 left
			Assert.DoesNotContain("Purchase how many?", run.host.text());
			Assert.Equal(50, points(run));
		}
	}
}
