/*
 * Exercises the client's profile screen through Host commands against the in-process server of
 * OnlineTestBase, each test starting signed in. The other seat acts over the hub by sending,
 * answering and removing friend requests and by surrendering. Each test checks both what the
 * client shows and what the server reports through its Profile, Statistics and Friends calls.
 * Default names are "Player " plus the first four characters of the account id, which is how both
 * seats are found on screen.
 */
extern alias client;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using garvoVo.BaseLogic.Profile;
using garvoVo.BaseLogic.garvoVoMessaging.Signals;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Games;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Social;
using garvoVo.BaseLogic.garvoVoMessaging.Signals.Statistics;
using garvoVo.Logic.INS.Model;
using Xunit;

namespace garvoVo.Tests
{
    /// <summary>The profile screen against the game-server stand-in: statistics, achievements, friends, name, picture and ranking.</summary>
    [Collection("Engine")]
    public class ProfileTests : OnlineTestBase
    {
        string OtherName => "Player " + otherId.ToString().Substring(0, 4);

        static string MyName => "Player " + MyId.ToString().Substring(0, 4);

        /// <summary>
        /// Single throws unless the reply holds exactly one account.
        /// </summary>
        garvoVoAccountInfo Profile(Guid id) => Call<UsersSignal>("Profile", new GuidSignal(id)).Users.Single();

        /// <summary>The other player asks the client for friendship; the client opens that request from its friend list.</summary>
        void OpenTheOthersRequest()
        {
            // The other seat's request shows in the client's friend list marked "(Reply needed)".
            Call<BoolSignal>("PublishFriendRequest", new FriendInfoSignal(new FriendInfo { garvoVoAccountID = MyId }));
            Do("click ProfileButton");
            Until(() => Listed("click").Contains(OtherName + " (Reply needed)"));
            Do("click " + OtherName + " (Reply needed)");
        }

        [Fact]
        public void AFinishedGameShowsInTheStatisticsAndAchievements()
        {
            Start();
            Guid id = RankedGame();
            // The other seat surrenders, so the client wins. The server's statistics are awaited
            // before the tab is opened.
            Call<GameCommandReplySignal>("SurrenderGame", new GuidSignal(id));
            Until(() => ((Statistics)Call<StatisticsReplySignal>("Statistics", new GuidSignal(MyId)).GameStatistics).PlayedMatches == 1);
            Do("click ProfileButton", "click StatisticsTab");
            Until(() => Show().Contains("Statistics/WonMatchesText: 1"));
            Assert.Contains("Statistics/PlayedMatchesText: 1", Show());
            Do("click AchievementsTab");
            // After one won match, Noob is unlocked and Champion is still locked.
            Assert.Contains("Achievements/Noob: unlocked", Show());
            Assert.Contains("Achievements/Champion: locked", Show());
        }

        [Fact]
        public void TheFriendListFollowsTheFriendsAnswerAndRemoval()
        {
            Start();
            Do("click ProfileButton", "type SearchInputField " + OtherName, "click SearchButton");
            Until(() => Listed("click").Contains(OtherName));
            Do("click " + OtherName, "click AddButton");
            Until(() => Listed("click").Contains(OtherName + " (Pending Reply)"));
            Call<EmptySignal>("AnswerFriendRequest", new AnswerFriendRequestSignal(true, false, MyId));
            Until(() => Listed("click").Contains(OtherName));
            // Removed by the other seat. The wait is over only when no entry starts with its name,
            // pending forms included.
            Call<EmptySignal>("RemoveFriend", new GuidSignal(MyId));
            Until(() => !Listed("click").Any(c => c.StartsWith(OtherName)));
        }

        [Fact]
        public void ARequestRejectedOnTheProfileLeavesNoFriendship()
        {
            Start();
            OpenTheOthersRequest();
            Do("click RejectButton");
            // LogOutButton being clickable marks the return to the client's own profile panel.
            Until(() => Listed("click").Contains("LogOutButton"));
            Assert.DoesNotContain(Listed("click"), c => c.StartsWith(OtherName));
            // The server also holds no friendship on the other seat's side.
            Assert.Empty(Call<FriendInfosSignal>("Friends", new GuidSignal(otherId)).Friends);
        }

        [Fact]
        public void AFriendRemovedOnTheirProfileLeavesBothLists()
        {
            Start();
            OpenTheOthersRequest();
            Do("click AcceptButton");
            Until(() => Listed("click").Contains(OtherName));
            Do("click " + OtherName, "click RemoveButton");
            Until(() => Listed("click").Contains("LogOutButton") && !Listed("click").Contains(OtherName));
            Assert.Empty(Call<FriendInfosSignal>("Friends", new GuidSignal(otherId)).Friends);
        }

        [Fact]
        public void ASearchUnderThreeCharactersIsRefused()
        {
            Start();
            // Two characters get the search error and no result for the other player.
            Do("click ProfileButton", "type SearchInputField Pl", "click SearchButton");
            Assert.Contains("BlockText: Search error", Show());
            Assert.DoesNotContain(OtherName, Listed("click"));
        }

        [Fact]
        public void ANewNameIsSetOnTheServer()
        {
            Start();
            Do("click ProfileButton", "type NameInputField Forest Fox");
            Until(() => Profile(MyId).DisplayName == "Forest Fox");
        }

        [Fact]
        public void ANameThatIsTakenIsRefusedAndPutBack()
        {
            Start();
            // The other seat's name is already taken. The field falls back to the client's own
            // name, and the server keeps it unchanged.
            Do("click ProfileButton", "type NameInputField " + OtherName);
            Until(() => Show().Contains("BlockText: NameChangeErrorTaken"));
            Assert.Equal(MyName, client::ProfileManagerBase.Instance.NameInputField.text);
            Assert.Equal(MyName, Profile(MyId).DisplayName);
        }

        [Fact]
        public void AChosenPictureBecomesTheProfilePicture()
        {
            Start();
            Do("click ProfileButton", "click ChangeProfilePicButton", "click Pic2");
            // The server's value is compared as it reports it. The chooser has closed, so Pic2 is
            // no longer clickable.
            Until(() => Profile(MyId).ProfilePicUrl == "ins3");
            Assert.DoesNotContain("Pic2", Listed("click"));
        }

        /// <summary>
        /// With controller input on, keys alone go from the play tab to the profile's panel (Tab past
        /// the play tab's buttons), Submit to the picture button and into the chooser, Tab to its
        /// cancel button and its first picture, a push to the next, and Submit chooses it.
        /// </summary>
        [Fact]
        public void KeysAloneChooseAProfilePicture()
        {
            Start();
            // Key navigation below works only with controller input switched on.
            client::InputTypeHelper.Instance.EnableControllerInput = true;
            Do("press Left Trigger", "press Right Bumper", "press Left Bumper", "press Tab", "press Tab", "press Tab");
            Assert.Contains("focus: ProfilePanel", Show());
            Do("press Submit", "press Submit", "press Tab", "press Tab", "press Right", "press Submit");
            Until(() => Profile(MyId).ProfilePicUrl == "ins2");
            Assert.Contains("focus: ChangeProfilePicButton", Show());
            Assert.DoesNotContain("Pic1", Listed("click"));
        }

        [Fact]
        public void ARankingRowOpensThatPlayersProfile()
        {
            Start();
            Do("click ProfileButton", "click RankingTab");
            Until(() => Show().Contains("Top10Ranks1/NameText: Player "));
            // Captures the row whose name is the other player's, e.g. Top10Ranks2, and clicks that
            // row.
            string row = Regex.Match(Show(), "(Top10Ranks\\d)/NameText: " + OtherName).Groups[1].Value;
            Do("click " + row);
            Until(() => Listed("click").Contains("AddButton"));
            // The profile now shown belongs to the other player.
            Assert.Equal(otherId, client::ProfileManagerBase.Instance.ID);
        }

        /// <summary>A logout drops the account on this device; going online again signs in a new one, over its own connection.</summary>
        [Fact]
        public void AfterALogoutTheClientSignsInANewAccount()
        {
            Start();
            Guid before = MyId;
            Do("click ProfileButton", "click LogOutButton", "click OnlineGameButton");
            // The new account must have a nonempty id that differs from the old one, and its own
            // default name.
            Until(() => MyId != Guid.Empty && MyId != before && Show().Contains("NameText: " + MyName));
            Do("click ProfileButton");
            // Typing starts only after the loading blocker's text is gone.
            Until(() => !Show().Contains("LoadingBlocker/BlockText"));
            Do("type NameInputField Forest Fox");
            Until(() => Profile(MyId).DisplayName == "Forest Fox");
            // The old account still exists on the server with its default name.
            Assert.Equal("Player " + before.ToString().Substring(0, 4), Profile(before).DisplayName);
        }
    }
}
