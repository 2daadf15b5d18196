using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace QuavoTo.Tests
{
    public class ShopTests
    {
        const string Store = "UnityEngine.Purchasing.StoreTestHooks";

        // a new user picks a language (Japanese) on the first run and opens the shop from the header's ruby counter
        static App OpenShop(App app)
        {
            app.Boot().Do("tap SettingItem.onClick");
            app.Do("tap HeaderRubyItem.OnOpenShop");
            return app;
        }

        static int Count(string screen, string text)
        {
            return int.Parse(Regex.Match(screen, Regex.Escape(text) + ": \"(\\d+)").Groups[1].Value);
        }

        static int Rubies(App app)
        {
            return Count(app.Screen(), "HeaderRubyItem(Clone)/m_RubyNumText");
        }

        static int Confirmed(App app)
        {
            return ((System.Collections.ICollection)app.Call(Store, "get_ConfirmedTransactions")).Count;
        }

        [Fact]
        public void ShopListsTheServersProductsWithTheStoresPrices()
        {
            using (var app = OpenShop(new App()))
            {
                var screen = app.Screen();
                Assert.Contains("ModalShop(Clone)/Content/ShopRubyItem(Clone)[2]/m_Title: \"x350\"", screen);
                Assert.Contains("ModalShop(Clone)/DealWrap/ShopRubyDealItem(Clone)/m_Price: \"$0.01\"", screen);
                app.Do("tap ModalShop.SwitchTab 0");
                Assert.Contains("ModalShop(Clone)/Content/ShopTicketItem(Clone)[2]/m_Title: \"x12\"", app.Screen());
            }
        }

        [Fact]
        public void UnpaidPurchaseFailsAndLeavesTheBalance()
        {
            using (var app = OpenShop(new App()))
            {
                var rubies = Rubies(app);
                app.Do("tap ShopProductItem.OnClick");
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"購入に失敗しました。\"", app.Screen());
                Assert.Equal(rubies, Rubies(app));
                Assert.Equal(0, Confirmed(app));
            }
        }

        [Fact]
        public void ApprovedPurchaseIsGrantedByTheServerAndConfirmed()
        {
            using (var app = OpenShop(new App()))
            {
                var rubies = Rubies(app);
                app.Call(Store, "ApproveNextPurchase", "com.example.quavoto.ruby300");
                app.Do("tap ShopProductItem.OnClick");
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"購入ありがとうございます。\"", app.Screen());
                Assert.Equal(rubies + 350, Rubies(app));
                Assert.Equal(1, Confirmed(app));
            }
        }

        // the store keeps a paid purchase pending (in this process's memory) until the app finishes it: the app started again sends it again
        [Fact]
        public void PurchaseLeftPendingIsSentAgainAtTheNextStart()
        {
            using (var app = OpenShop(new App()))
            {
                var rubies = Rubies(app);
                app.Call(Store, "ApproveNextPurchase", "com.example.quavoto.ruby300");
                app.StopServer();
                app.Do("tap ShopProductItem.OnClick");
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("m_Message: \"購入に失敗しました。\"", app.Screen());
                app.StartServer();
                app.Boot();
                Assert.Equal(rubies + 350, Rubies(app));
                Assert.Equal(1, Confirmed(app));
            }
        }

        [Fact]
        public void PointsExchangeForGoodsOnlyWhenEnough()
        {
            using (var app = new App())
            {
                app.Boot().Do("tap SettingItem.onClick");
                app.StopServer();
                var path = Path.Combine(app.Data, "server-state.json");
                var state = JObject.Parse(File.ReadAllText(path));
                foreach (var user in state["Users"].Values())
                {
                    user["Point"] = 50;
                }
                File.WriteAllText(path, state.ToString());
                app.StartServer();
                app.Boot().Do("tap HeaderTicketItem.OnOpenShop");
                app.Do("tap ModalShop.SwitchTab 2");
                var rubies = Rubies(app);
                Assert.Contains("ExchangeRubyItem(Clone)/m_ExchangeAssetNum: \"50 pt\"", app.Screen());
                app.Do("tap ExchangeProductItem.OnClick");
                var screen = app.Screen();
                Assert.Contains("m_Message: \"交換しました。\"", screen);
                Assert.Contains("UserAssetStatusItem(Clone)/m_Point: \"0pt\"", screen);
                Assert.Equal(rubies + 5, Rubies(app));
                app.Do("tap ModalConfirm.OnOK");
                app.Do("tap ExchangeProductItem.OnClick");
                Assert.Contains("m_Message: \"通信エラーが発生しました。\"", app.Screen());
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("m_Message: \"交換に失敗しました。\"", app.Screen());
                Assert.Equal(rubies + 5, Rubies(app));
            }
        }
    }
}
