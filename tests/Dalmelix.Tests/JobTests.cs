/*
 * Integration tests that send plain HTTP GET requests to a running instance of the service, at the
 * address in DALMELIX_URL or a local default, and check the JSON it answers. The helpers chain
 * together: NewRetailer signs up and logs in to get an id, NewShop needs that id and reads back
 * the new shop's id, and AddPost needs the shop's name and the retailer id. Names come from
 * Unique, so repeated runs against one database do not clash. Answers differ in shape, some bare
 * booleans and some objects flagged under Data, data or result, so each assertion reads its
 * endpoint's own field.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

namespace Dalmelix.Tests
{
    // Drives the running service over HTTP; every test makes its own users, shops and offers.
    public class JobTests
    {
        /// <summary>
        /// Shared by all tests; the default address ends in a slash so relative paths such as
        /// Home/Index resolve beneath it rather than replacing its last segment.
        /// </summary>
        static readonly HttpClient Http = new HttpClient
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("DALMELIX_URL") ?? "http://127.0.0.1:8080/")
        };

        /// <summary>
        /// A non-success status throws from GetStringAsync and a body that is not JSON throws from
        /// Parse, either one failing the calling test.
        /// </summary>
        static async Task<JsonElement> Get(string pathAndQuery)
        {
            return JsonDocument.Parse(await Http.GetStringAsync(pathAndQuery)).RootElement;
        }

        static string Unique(string prefix)
        {
            // Keeps the first 12 of the 32 hex digits of a fresh GUID, so Unique("c") gives a
            // 13-character name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Signs up with the fixed password pw, expecting a bare JSON true, then logs in to learn
        /// the id the service assigned; the user name is returned for later logins.
        /// </summary>
        static async Task<(int Id, string User)> NewConsumer()
        {
            var user = Unique("c");
            Assert.True((await Get($"Consumer/ConsumerSignUp?name=Ann&address=Street&ph_number=1&user_name={user}&password=pw&re_password=pw")).GetBoolean());
            return ((await Get($"Consumer/Consumerlogin?user_name={user}&password=pw")).GetProperty("Id").GetInt32(), user);
        }

        /// <summary>
        /// Same as NewConsumer, but the retailer login answer carries the id under retailerId
        /// instead of Id.
        /// </summary>
        static async Task<(int Id, string User)> NewRetailer()
        {
            var user = Unique("r");
            Assert.True((await Get($"Retailer/retailerSignUp?name=Rob&address=Road&ph_number=2&user_name={user}&password=pw&re_password=pw")).GetBoolean());
            return ((await Get($"Retailer/retailerLogin?user_name={user}&password=pw")).GetProperty("retailerId").GetInt32(), user);
        }

        /// <summary>
        /// Adds a shop, then recovers its id from the retailer's shop list; Single throws unless
        /// exactly one shop has this name. Invariant formatting writes coordinates with a dot, e.g.
        /// 12.5, whatever the machine's culture.
        /// </summary>
        static async Task<int> NewShop(int retailerId, string name, double latitude = 0, double longitude = 0)
        {
            var added = await Get(FormattableString.Invariant($"Shops/addShop?name={name}&retailer_id={retailerId}&latitude={latitude}&longitude={longitude}&branch_name=b&branch_adress=a&branch_location=l"));
            Assert.True(added.GetProperty("data").GetBoolean());
            var shops = (await Get($"Retailer/getShopByRetailerId?retailerId={retailerId}")).GetProperty("post");
            return shops.EnumerateArray().Single(s => s.GetProperty("s_name").GetString() == name).GetProperty("Id").GetInt32();
        }

        /// <summary>
        /// The title doubles as p_id; dates are fixed, the store is 1 unless storeId says
        /// otherwise, and the answer's result flag is returned.
        /// </summary>
        static async Task<bool> AddPost(string title, string shopName, int retailerId, int storeId = 1)
        {
            var answer = await Get($"Shops/addPost?p_id={title}&s_name={shopName}&p_title={title}&p_description=d&p_store_id={storeId}&p_retailer_id={retailerId}&p_date=2026-01-01&p_expore_date=2026-02-01&image=i.png");
            return answer.GetProperty("result").GetBoolean();
        }

        static bool HasTitle(JsonElement posts, string title)
        {
            return posts.EnumerateArray().Any(p => p.GetProperty("p_title").GetString() == title);
        }

        static int PostId(JsonElement posts, string title)
        {
            // First throws when no post has this title, which fails the test.
            return posts.EnumerateArray().First(p => p.GetProperty("p_title").GetString() == title).GetProperty("Id").GetInt32();
        }

        static bool Echoes(JsonElement answer, string password)
        {
            // Matches the text anywhere in the raw JSON; callers pass it quoted when only a field
            // whose whole value is that text should count.
            return answer.ToString().Contains(password);
        }

        [Fact]
        public async Task Welcome()
        {
            // The empty path reaches Home/Index through the default route, so both answer the same
            // JSON string, trailing space included.
            Assert.Equal("WELCOME TO MY SHOPAZ ", (await Get("")).GetString());
            Assert.Equal("WELCOME TO MY SHOPAZ ", (await Get("Home/Index")).GetString());
        }

        [Theory]
        [InlineData("Admin")]
        [InlineData("Consumer")]
        [InlineData("Retailer")]
        [InlineData("Shops")]
        public async Task AreaPages(string area)
        {
            // These pages are HTML, so the response is read directly; Get would fail trying to
            // parse it as JSON.
            var response = await Http.GetAsync(area + "/Index");
            Assert.True(response.IsSuccessStatusCode);
            Assert.Contains("<html>", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task LoginsRefuseAWrongPassword()
        {
            var consumer = await NewConsumer();
            var retailer = await NewRetailer();
            // No test creates admins, so an account test_admin with password secret must already
            // exist on the server.
            var admin = await Get("Admin/Adminlogin?user_name=test_admin&password=secret");
            Assert.Equal("test_admin", admin.GetProperty("UserName").GetString());
            // Login answers must not contain the password anywhere in their JSON.
            Assert.False(Echoes(admin, "secret"));
            Assert.False(Echoes(await Get($"Consumer/Consumerlogin?user_name={consumer.User}&password=pw"), "pw"));
            Assert.False(Echoes(await Get($"Retailer/retailerLogin?user_name={retailer.User}&password=pw"), "pw"));
            // A refused login answers a false flag, under Data for admins and consumers but under
            // result for retailers.
            Assert.False((await Get("Admin/Adminlogin?user_name=test_admin&password=wrong")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Consumer/Consumerlogin?user_name={consumer.User}&password=wrong")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Retailer/retailerLogin?user_name={retailer.User}&password=wrong")).GetProperty("result").GetBoolean());
        }

        [Fact]
        public async Task PasswordResetsLetTheNewPasswordIn()
        {
            var consumer = await NewConsumer();
            var retailer = await NewRetailer();
            // A fresh password each run means the admin login below can only succeed if this reset
            // took effect, not because an earlier run left the same password; reset_admin must
            // already exist.
            var adminPassword = Unique("p");
            Assert.False(Echoes(await Get($"Admin/ForgetPassword?user_name=reset_admin&password={adminPassword}"), adminPassword));
            Assert.Equal("reset_admin", (await Get($"Admin/Adminlogin?user_name=reset_admin&password={adminPassword}")).GetProperty("UserName").GetString());
            Assert.False(Echoes(await Get($"Consumer/ForgetPassword?user_name={consumer.User}&password=new"), "new"));
            Assert.Equal(consumer.Id, (await Get($"Consumer/Consumerlogin?user_name={consumer.User}&password=new")).GetProperty("Id").GetInt32());
            Assert.False(Echoes(await Get($"Retailer/ForgetPassword?user_name={retailer.User}&password=new"), "new"));
            Assert.Equal(retailer.Id, (await Get($"Retailer/retailerLogin?user_name={retailer.User}&password=new")).GetProperty("retailerId").GetInt32());
            // After the reset, the old password pw must be refused.
            Assert.False((await Get($"Retailer/retailerLogin?user_name={retailer.User}&password=pw")).GetProperty("result").GetBoolean());
        }

        [Fact]
        public async Task PasswordResetsRefuseAnUnknownUserName()
        {
            var user = Unique("nobody");
            // An unknown user name is refused by all three reset endpoints, the retailer one again
            // answering under result.
            Assert.False((await Get($"Admin/ForgetPassword?user_name={user}&password=x")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Consumer/ForgetPassword?user_name={user}&password=x")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Retailer/ForgetPassword?user_name={user}&password=x")).GetProperty("result").GetBoolean());
        }

        [Fact]
        public async Task SignUpsRefuseDifferentPasswordsAndATakenUserName()
        {
            var consumer = await NewConsumer();
            var retailer = await NewRetailer();
            // A taken user name is refused even when both passwords match, and a fresh name is
            // refused when re_password differs.
            Assert.False((await Get($"Consumer/ConsumerSignUp?name=A&user_name={consumer.User}&password=pw&re_password=pw")).GetBoolean());
            Assert.False((await Get($"Consumer/ConsumerSignUp?name=A&user_name={Unique("c")}&password=pw&re_password=other")).GetBoolean());
            Assert.False((await Get($"Retailer/retailerSignUp?name=R&user_name={retailer.User}&password=pw&re_password=pw")).GetBoolean());
            Assert.False((await Get($"Retailer/retailerSignUp?name=R&user_name={Unique("r")}&password=pw&re_password=other")).GetBoolean());
        }

        [Fact]
        public async Task ListAndDeleteConsumers()
        {
            var consumer = await NewConsumer();
            var retailer = await NewRetailer();
            var shopId = await NewShop(retailer.Id, Unique("shop"));
            var consumers = await Get("Consumer/getConsumers");
            Assert.Contains(consumers.EnumerateArray(), c => c.GetProperty("user_name").GetString() == consumer.User);
            Assert.False(Echoes(consumers, "\"pw\""));
            // The subscription means the delete must succeed for a consumer who still has one; the
            // repeated delete answers false because the consumer is already gone.
            Assert.True((await Get($"Consumer/addSubscription?consumerId={consumer.Id}&storeId={shopId}")).GetProperty("Data").GetBoolean());
            Assert.True((await Get($"Consumer/DeleteConsumer?consumer_id={consumer.Id}")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Consumer/DeleteConsumer?consumer_id={consumer.Id}")).GetProperty("Data").GetBoolean());
        }

        [Fact]
        public async Task ListAndDeleteRetailers()
        {
            var first = await NewRetailer();
            var second = await NewRetailer();
            var shop = Unique("shop");
            await NewShop(first.Id, shop);
            // The first retailer gets a shop, a post and a note before deletion, so the admin
            // delete must succeed despite those dependent rows.
            Assert.True(await AddPost("offer", shop, first.Id));
            Assert.True((await Get($"Retailer/addNote?subject=s&message=m&retailerId={first.Id}")).GetBoolean());
            Assert.Contains((await Get("Retailer/getAllRetailers")).EnumerateArray(), r => r.GetProperty("r_user_name").GetString() == first.User);
            // Quoting pw makes Echoes match only a field whose whole value is pw.
            var retailers = await Get("Admin/getAllRetaile");
            Assert.Contains(retailers.EnumerateArray(), r => r.GetProperty("r_user_name").GetString() == second.User);
            Assert.False(Echoes(retailers, "\"pw\""));
            Assert.True((await Get($"Admin/DeleteRetailer?retailerId={first.Id}")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Admin/DeleteRetailer?retailerId={first.Id}")).GetProperty("Data").GetBoolean());
            // The second retailer is removed through the retailer controller, which answers under
            // result rather than Data.
            Assert.True((await Get($"Retailer/deleteRetailer?retailer_id={second.Id}")).GetProperty("result").GetBoolean());
            Assert.False((await Get($"Retailer/deleteRetailer?retailer_id={second.Id}")).GetProperty("result").GetBoolean());
        }

        [Fact]
        public async Task RetailerDetailsAnswerForTheRequestedRetailer()
        {
            // Two retailers are checked in turn, so an answer built for the wrong retailer would
            // show wrong ids for one of them.
            foreach (var retailer in new[] { await NewRetailer(), await NewRetailer() })
            {
                var shops = new[] { Unique("shop"), Unique("shop") };
                var shopIds = new[] { await NewShop(retailer.Id, shops[0]), await NewShop(retailer.Id, shops[1]) };
                Assert.True(await AddPost("offer" + retailer.Id, shops[0], retailer.Id));
                Assert.True(await AddPost("offer" + retailer.Id, shops[1], retailer.Id));
                var details = (await Get($"Retailer/getRetailerById?retailerId={retailer.Id}")).EnumerateArray().ToList();
                // Each detail row holds myRetailers, myShops and myPost parts, with parts a row
                // does not fill expected to carry id 0; Ids drops zeros and sorts. With shops 40
                // and 41 and one post in each, both calls must give [40, 41], assuming the second
                // shop got the larger id.
                int[] Ids(string part, string id) => details.Select(d => d.GetProperty(part).GetProperty(id).GetInt32()).Where(i => i != 0).OrderBy(i => i).ToArray();
                // Exactly one row may carry a nonzero retailer id, and its user name must be this
                // retailer's.
                Assert.Equal(retailer.User, details.Single(d => d.GetProperty("myRetailers").GetProperty("Id").GetInt32() != 0).GetProperty("myRetailers").GetProperty("r_user_name").GetString());
                Assert.Equal(shopIds, Ids("myShops", "Id"));
                Assert.Equal(shopIds, Ids("myPost", "shop_id"));
            }
        }

        [Fact]
        public async Task AddAndListShops()
        {
            var retailer = await NewRetailer();
            var shop = Unique("shop");
            var shopId = await NewShop(retailer.Id, shop);
            Assert.Contains((await Get("Shops/getShops")).EnumerateArray(), s => s.GetProperty("Id").GetInt32() == shopId);
            // An unknown retailer id is refused, under the lowercase data field this endpoint
            // uses.
            Assert.False((await Get($"Shops/addShop?name={shop}&retailer_id=-1")).GetProperty("data").GetBoolean());
        }

        [Fact]
        public async Task ShopsNearAPointLieWithinTwelveHundredthsOfADegree()
        {
            var retailer = await NewRetailer();
            // A random latitude between -80 and 80 at four decimals; the shop sits at longitude
            // 100.5.
            var latitude = Math.Round(new Random().NextDouble() * 160 - 80, 4);
            var shopId = await NewShop(retailer.Id, Unique("shop"), latitude, 100.5);
            // A non-array answer counts as not found, for when the endpoint returns something
            // other than a list.
            bool Near(JsonElement found) => found.ValueKind == JsonValueKind.Array && found.EnumerateArray().Any(s => s.GetProperty("Id").GetInt32() == shopId);
            // Offsets of 0.1 on both axes must be found although the straight-line distance is
            // about 0.141, so each axis is expected to be checked against 0.12 on its own; an
            // offset of 0.14 on either axis must not be found.
            Assert.True(Near(await Get(FormattableString.Invariant($"Shops/getShopByLocation?latitude={latitude + 0.1}&longitude=100.4"))));
            Assert.False(Near(await Get(FormattableString.Invariant($"Shops/getShopByLocation?latitude={latitude + 0.14}&longitude=100.5"))));
            Assert.False(Near(await Get(FormattableString.Invariant($"Shops/getShopByLocation?latitude={latitude}&longitude=100.36"))));
        }

        [Fact]
        public async Task AddPostRefusesAnUnknownRetailerStoreOrShop()
        {
            var retailer = await NewRetailer();
            var shop = Unique("shop");
            await NewShop(retailer.Id, shop);
            // An unknown retailer, store or shop name is each refused, and the NOT FOUND listing
            // afterwards shows that none of them stored a post.
            Assert.False(await AddPost("offer", shop, -1));
            Assert.False(await AddPost("offer", shop, retailer.Id, storeId: -1));
            Assert.False(await AddPost("offer", Unique("noshop"), retailer.Id));
            Assert.Equal("NOT FOUND", (await Get($"Retailer/GetPostByRetailerId?retailerId={retailer.Id}")).GetProperty("result").GetString());
        }

        [Fact]
        public async Task OffersReachTheRetailerAndTheCounts()
        {
            var retailer = await NewRetailer();
            var shop = Unique("shop");
            await NewShop(retailer.Id, shop);
            Assert.True(await AddPost("first", shop, retailer.Id));
            Assert.True(await AddPost("second", shop, retailer.Id));
            Assert.True(HasTitle((await Get($"Retailer/GetPostByRetailerId?retailerId={retailer.Id}")).GetProperty("post"), "second"));
            // Each of the three count routes must list this shop exactly once, with s_count 2 for
            // the two posts just added.
            foreach (var route in new[] { "Admin/getRetailers", "Retailer/getRetailers", $"Retailer/getRetailers_byId?retailer_id={retailer.Id}" })
            {
                var count = (await Get(route)).EnumerateArray().Single(s => s.GetProperty("shop_name").GetString() == shop);
                Assert.Equal(2, count.GetProperty("s_count").GetInt32());
            }
        }

        [Fact]
        public async Task SubscribersReadTheShopsOffers()
        {
            var consumer = await NewConsumer();
            var retailer = await NewRetailer();
            var shop = Unique("shop");
            var shopId = await NewShop(retailer.Id, shop);
            Assert.True(await AddPost("sale", shop, retailer.Id));
            // Before any subscription the lookup answers Data false, and subscribing to store -1
            // is refused.
            Assert.False((await Get($"Consumer/getSubscription?consumerId={consumer.Id}")).GetProperty("Data").GetBoolean());
            Assert.False((await Get($"Consumer/addSubscription?consumerId={consumer.Id}&storeId=-1")).GetProperty("Data").GetBoolean());
            var otherShop = Unique("shop");
            var otherShopId = await NewShop(retailer.Id, otherShop);
            Assert.True((await Get($"Consumer/addSubscription?consumerId={consumer.Id}&storeId={shopId}")).GetProperty("Data").GetBoolean());
            Assert.True((await Get($"Consumer/addSubscription?consumerId={consumer.Id}&storeId={otherShopId}")).GetProperty("Data").GetBoolean());
            // Without shopId the first subscribed shop is expected; with shopId, the shop it
            // names.
            Assert.Equal(shop, (await Get($"Consumer/getSubscription?consumerId={consumer.Id}")).GetProperty("shop_name").GetString());
            Assert.Equal(otherShop, (await Get($"Consumer/getSubscription?consumerId={consumer.Id}&shopId={otherShopId}")).GetProperty("shop_name").GetString());
            // The sale from the subscribed shop must appear in both of the consumer's offer
            // listings.
            Assert.True(HasTitle(await Get($"Consumer/getOffers?consumerId={consumer.Id}"), "sale"));
            Assert.True(HasTitle(await Get($"Shops/getPosts?consumerId={consumer.Id}"), "sale"));
        }

        [Fact]
        public async Task DeleteOffers()
        {
            var consumer = await NewConsumer();
            var retailer = await NewRetailer();
            var shop = Unique("shop");
            var shopId = await NewShop(retailer.Id, shop);
            Assert.True(await AddPost("one", shop, retailer.Id));
            Assert.True(await AddPost("two", shop, retailer.Id));
            await Get($"Consumer/addSubscription?consumerId={consumer.Id}&storeId={shopId}");
            // The same post id must come back from the retailer's listing and from both consumer
            // listings.
            var postId = PostId((await Get($"Retailer/GetPostByRetailerId?retailerId={retailer.Id}")).GetProperty("post"), "one");
            Assert.Equal(postId, PostId(await Get($"Shops/getPosts?consumerId={consumer.Id}"), "one"));
            Assert.Equal(postId, PostId(await Get($"Consumer/getOffers?consumerId={consumer.Id}"), "one"));
            // DeletePost answers the string True, not a JSON boolean, and NOT FOUND once the post
            // is gone.
            Assert.Equal("True", (await Get($"Retailer/DeletePost?p_id={postId}")).GetProperty("data").GetString());
            Assert.Equal("NOT FOUND", (await Get($"Retailer/DeletePost?p_id={postId}")).GetProperty("data").GetString());
            Assert.False(HasTitle(await Get($"Shops/getPosts?consumerId={consumer.Id}"), "one"));
            // Post two still remains, so deleting by retailer answers True once and NOT FOUND the
            // second time.
            Assert.Equal("True", (await Get($"Retailer/DeletePostByRetailerId?retailerId={retailer.Id}")).GetProperty("data").GetString());
            Assert.Equal("NOT FOUND", (await Get($"Retailer/DeletePostByRetailerId?retailerId={retailer.Id}")).GetProperty("data").GetString());
        }

        [Fact]
        public async Task Notes()
        {
            var retailer = await NewRetailer();
            // addNote answers a bare boolean, and retailer -1 is refused.
            Assert.True((await Get($"Retailer/addNote?subject=Hours&message=Open+late&retailerId={retailer.Id}")).GetBoolean());
            Assert.False((await Get("Retailer/addNote?subject=Hours&message=m&retailerId=-1")).GetBoolean());
            // The note id is taken as the largest myNotes id in the retailer details, as this
            // retailer has just one note and rows without a note show 0.
            var noteId = (await Get($"Retailer/getRetailerById?retailerId={retailer.Id}")).EnumerateArray().Max(d => d.GetProperty("myNotes").GetProperty("Id").GetInt32());
            var note = await Get($"Retailer/getNote?noteId={noteId}");
            Assert.Equal("Open late", note.GetProperty("message").GetString());
            Assert.Equal(retailer.Id, note.GetProperty("retailerId").GetInt32());
            // An unknown note id answers a bare false instead of a note object.
            Assert.False((await Get("Retailer/getNote?noteId=-1")).GetBoolean());
        }
    }
}
