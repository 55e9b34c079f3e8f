/*
 * Drives the client's menu against the game server held by OnlineTestBase. Each test starts the
 * client, runs scripted steps with Do ("click" a name, or "type" a name and then text), and waits
 * with Until for the shown text or the listed clickable names to change. It then checks what the
 * server's WebApi recorded or what the client cached on disk. The Engine collection makes xUnit
 * run these tests one at a time, since they change static state such as
 * SRManager.Instance.ServerAddress and the Store's paid flags.
 */
extern alias client;
using System.IO;
using System.Linq;
using AppStore;
using GameServer;
using client::garvoVo.Example;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>The menu's services against the game-server stand-in: the bug report, the password reset, the store images and the DLC screen.</summary>
    [Collection("Engine")]
    public class ServicesTests : OnlineTestBase
    {
        /// <summary>
        /// Must match the three parts that RequestResetCode types ("player", "example", "org"),
        /// because the server's codes and passwords are looked up by this address.
        /// </summary>
        const string Email = "player@example.org";

        /// <summary>
        /// Resolved from the server's service container on each use, so every read sees the one
        /// WebApi that recorded the requests.
        /// </summary>
        WebApi Api => server.Services.GetRequiredService<WebApi>();

        [Fact]
        public void ABugReportIsSentFromTheOptionsWithTheLog()
        {
            Start();
            Do("click OptionsButton", "click ReportBugButton", "type AdditionalInfo The bag is empty", "click SendButton");
            Until(() => Show().Contains("BlockText: Thankyou bugreport"));
            BugReport report = Api.BugReports.Single();
            // The tuple compares the sent text and the game prefix in one assert.
            Assert.Equal(("The bag is empty", "ins"), (report.Text, report.GamePrefix));
            Assert.Contains("The bag is empty", report.Log);
        }

        [Fact]
        public void APasswordResetIsRequestedAndDoneFromTheLoginPanel()
        {
            Start();
            string code = RequestResetCode();
            Do("type CodeTextField " + code, "type PasswordTextField secret", "type RepeatTextField secret", "click ResetPasswordButton");
            // ForgotPasswordButton becoming clickable again marks the return to the login panel
            // after the reset.
            Until(() => Listed("click").Contains("ForgotPasswordButton"));
            Assert.Equal("secret", Api.Passwords[Email]);
            Assert.DoesNotContain("ResetPasswordButton", Listed("click"));
        }

        [Fact]
        public void AWrongResetCodeIsRefusedAndTheCodeStepOpensAgain()
        {
            Start();
            RequestResetCode();
            Do("type CodeTextField wrong", "type PasswordTextField secret", "type RepeatTextField secret", "click ResetPasswordButton");
            Until(() => Show().Contains("The code is wrong."));
            Do("click Ok");
            Until(() => Listed("click").Contains("ResetPasswordButton"));
            Assert.DoesNotContain("The code is wrong.", Show());
            Assert.Empty(Api.Passwords);
        }

        /// <summary>A new password that can't reach the server brings the code step back after Ok; a code request that can't, the login panel.</summary>
        [Fact]
        public void AResetThatCantReachTheServerGoesBackAfterOk()
        {
            Start();
            RequestResetCode();
            // Nothing answers on loopback port 1, so from here on every request to the server
            // fails to connect.
            client::SRManager.Instance.ServerAddress = "http://127.0.0.1:1/";
            Do("type CodeTextField 123456", "type PasswordTextField secret", "type RepeatTextField secret", "click ResetPasswordButton");
            Until(() => Listed("click").Contains("Ok"));
            Do("click Ok");
            Until(() => Listed("click").Contains("ResetPasswordButton"));
            // Leaves the code step and asks for a new code while the server is still unreachable,
            // which leads to the second Ok.
            Do("click ResetPasswordStep2/CancelButton", "click ForgotPasswordButton", "type EmailTextField1 player", "type EmailTextField2 example", "type EmailTextField3 org", "click RequestCodeButton");
            Until(() => Listed("click").Contains("Ok"));
            Do("click Ok");
            Until(() => Listed("click").Contains("ForgotPasswordButton"));
            Assert.Empty(Api.Passwords);
        }

        [Fact]
        public void AStoreImageComesFromTheServerAndThenFromTheCache()
        {
            Start();
            Do("click DLCButton");
            RawImage image = Host.Find("Pack1/Image").GetComponent<RawImage>();
            Until(() => image.texture != null);
            // The downloaded image is stored as iapcache/pack1.png under persistentDataPath.
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "iapcache", "pack1.png")));
            client::SRManager.Instance.ServerAddress = "http://127.0.0.1:1/";
            // With the server cut off and the texture cleared, the image can only come back from
            // the cache file; there is no Until before the assert, so it must be set by the time
            // Do returns.
            image.texture = null;
            Do("click OptionsButton", "click DLCButton");
            Assert.NotNull(image.texture);
        }

        [Fact]
        public void APackSetPaidByTheTestOpens()
        {
            Start();
            // Store's paid flags outlive the test, so the finally block switches pack2 back off
            // even when an assert fails.
            Store.SetPaid("pack2", true);
            try
            {
                Do("click DLCButton");
                // The paid pack2 no longer offers a buy button, while pack1 still does.
                Assert.Equal((true, false), (Listed("click").Contains("BuyPack1"), Listed("click").Contains("BuyPack2")));
            }
            finally
            {
                Store.SetPaid("pack2", false);
            }
        }

        /// <summary>Opens the reset from the login panel in the options and asks for a code; returns the code that the server issued.</summary>
        string RequestResetCode()
        {
            Do("click OptionsButton", "click ForgotPasswordButton", "type EmailTextField1 player", "type EmailTextField2 example", "type EmailTextField3 org", "click RequestCodeButton");
            // ResetPasswordButton appears once the server has issued the code, which is then read
            // from its codes by email.
            Until(() => Listed("click").Contains("ResetPasswordButton"));
            return Api.ResetCodes[Email];
        }
    }
}
