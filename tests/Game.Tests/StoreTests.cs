/*
 * Tests the in-app purchase flow. It covers init and prices, declined and unpaid purchases leaving
 * golds unchanged, a server-accepted transaction crediting golds, and completing a pending
 * purchase kept in PlayerPrefs. The static switches StandInStore.AnswersPaid and
 * ServerApp.AcceptsPurchases are process-wide, so each is set back to false right after use.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Game.Tests.G;
using MMO.Client.Unity.Reseption;
using Utils;

namespace Game.Tests
{
	public class StoreTests
	{
		public StoreTests()
		{
			Reset();
		}

		[Fact]
		public void Billing()
		{
			IAP iap = new IAP();
			bool inited = false;
			iap.onInitComplite += b => inited = b;
			iap.Init();
			Assert.True(inited);
			// The other packs only need a USD suffix, and the small pack's exact price is checked
			// below.
			foreach (string id in new string[] { iap.GOLDS_PACK_ULTRA, iap.GOLDS_PACK_BIG, iap.GOLDS_PACK_MEDIUM, iap.STARTER_PACK })
				Assert.EndsWith(" USD", iap.GetPrice(id));
			Assert.Equal("0.99 USD", iap.GetPrice(iap.GOLDS_PACK_SMALL));

			Select();
			Rc rc = Rc.Instance;
			int golds = rc.Golds;
			// The store declines by default, and even a paid answer leaves golds, the inapp flag
			// and VIP status unchanged.
			Assert.Contains("declined", Log(() => iap.TryBuy(iap.GOLDS_PACK_BIG)));
			StandInStore.AnswersPaid = true;
			iap.TryBuy(iap.GOLDS_PACK_BIG);
			StandInStore.AnswersPaid = false;
			Wait(0.3f);
			Assert.True(rc.Golds == golds && PlayerPrefs.GetInt("inapp", 0) == 0 && !iap.IsVipUser());

			// the server stand-in answers unpaid, unless the test switches it
			PlayerPrefs.SetInt("inapp", 1);
			InAppTransaction t = new InAppTransaction { success = true, productId = iap.GOLDS_PACK_SMALL, orderId = "o1", signature = "s1" };
			Assert.Contains("unpaid", Log(() => { iap.OnTransactionComplite(t); Wait(1); }));
			Assert.True(rc.Golds == golds && PlayerPrefs.GetInt("inapp", 0) == 1);
			Server.ServerApp.AcceptsPurchases = true;
			iap.OnTransactionComplite(t);
			// The small pack credits 500, clears the pending flag and makes the user VIP.
			Soon(() => rc.Golds == golds + 500);
			Assert.True(PlayerPrefs.GetInt("inapp", 1) == 0 && iap.IsVipUser());

			PlayerPrefs.SetInt("inapp", 1);
			PlayerPrefs.SetString("transaction.productId", iap.GOLDS_PACK_MEDIUM);
			PlayerPrefs.SetString("transaction.orderId", "o2");
			PlayerPrefs.SetString("transaction.signature", "s2");
			// The pending medium pack is read back from the transaction prefs. The total of
			// golds+1700 means it adds 1200 on top of the earlier 500, and its stored productId is
			// cleared to "".
			iap.CompliteAllPurchase();
			Soon(() => rc.Golds == golds + 1700);
			Server.ServerApp.AcceptsPurchases = false;
			Assert.True(PlayerPrefs.GetInt("inapp", 1) == 0 && PlayerPrefs.GetString("transaction.productId", "-") == "");
		}
	}
}
