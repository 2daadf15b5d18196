using System.Text.RegularExpressions;
using Xunit;

namespace QuavoTo.Tests
{
    public class ShopTests
    {
        // a new user (日本語) opens the shop from the header's ruby counter
        static App OpenShop(App app)
        {
            app.NewUser().Do("tap HeaderRubyItem.OnOpenShop");
            return app;
        }

        static int Rubies(App app)
        {
            return int.Parse(Regex.Match(app.Screen(), "HeaderRubyItem\\(Clone\\)/m_RubyNumText: \"(\\d+)").Groups[1].Value);
        }

        [Fact]
        public void ShopListsTheServersProducts()
        {
            using (var app = OpenShop(new App()))
            {
                Assert.Contains("ModalShop(Clone)/Content/ShopRubyItem(Clone)[2]/m_Title: \"x350\"", app.Screen());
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
            }
        }

        [Fact]
        public void ApprovedPurchaseIsGrantedByTheServer()
        {
            using (var app = OpenShop(new App()))
            {
                var rubies = Rubies(app);
                app.Call("UnityEngine.Purchasing.StoreTestHooks", "ApproveNextPurchase", "com.example.quavoto.ruby300");
                app.Do("tap ShopProductItem.OnClick");
                Assert.Contains("ModalConfirm(Clone)/m_Message: \"購入ありがとうございます。\"", app.Screen());
                Assert.Equal(rubies + 350, Rubies(app));
            }
        }

        // the store keeps a paid purchase pending (in this process's memory) until the app finishes it: the app started again sends it again
        [Fact]
        public void PurchaseLeftPendingIsSentAgainAtTheNextStart()
        {
            using (var app = OpenShop(new App()))
            {
                var rubies = Rubies(app);
                app.Call("UnityEngine.Purchasing.StoreTestHooks", "ApproveNextPurchase", "com.example.quavoto.ruby300");
                app.StopServer();
                app.Do("tap ShopProductItem.OnClick");
                app.Do("tap ModalConfirm.OnOK");
                Assert.Contains("m_Message: \"購入に失敗しました。\"", app.Screen());
                app.StartServer();
                app.Boot();
                Assert.Equal(rubies + 350, Rubies(app));
            }
        }

        [Fact]
        public void PointsExchangeForGoodsOnlyWhenEnough()
        {
            using (var app = new App())
            {
                app.NewUser().ChangeUser(user => user["Point"] = 50);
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
