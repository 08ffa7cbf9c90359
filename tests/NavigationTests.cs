/*
 * Drives the shared navigation controller with screens that record each lifecycle callback into
 * one shared list, then checks the exact order of those callbacks and which view objects stay
 * active. The test walks through the initial root, a full push, a pop-up push, back plus pop,
 * pop-to-root and a final pop with only the root left, clearing the log before each step.
 */
using System.Collections.Generic;
using Runner.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class NavigationTests
    {
        /// <summary>
        /// Each override appends "name.Event" to the shared log. The appear, disappear and unload
        /// overrides also call the base class, while the will and back overrides do not. The view
        /// object starts inactive, so any activation seen later comes from the controller.
        /// </summary>
        class Screen : ViewControllerBase
        {
            readonly string name;
            readonly List<string> log;

            public Screen(string name, List<string> log)
            {
                this.name = name;
                this.log = log;
                viewObject = new GameObject(name);
                viewObject.SetActive(false);
            }

            public override void viewWillAppear() { log.Add(name + ".WillAppear"); }
            public override void viewDidAppear() { log.Add(name + ".DidAppear"); base.viewDidAppear(); }
            public override void viewWillDisAppear() { log.Add(name + ".WillDis"); }
            public override void viewDidDisAppear() { log.Add(name + ".DidDis"); base.viewDidDisAppear(); }
            public override void viewWillBackAction() { log.Add(name + ".Back"); }
            public override void unloadView() { log.Add(name + ".Unload"); base.unloadView(); }
        }

        [Fact]
        public void ScreensAndPopUpsGoThroughTheirLifecycleInOrder()
        {
            List<string> log = new List<string>();
            Screen root = new Screen("Root", log), game = new Screen("Game", log), popUp = new Screen("PopUp", log);
            // Constructing the controller with the root already runs the root's WillAppear and
            // DidAppear, as the next assertion shows.
            NavigationController.sharedInstance = new NavigationController(root);
            NavigationController nav = NavigationController.sharedInstance;
            Assert.Equal(new[] { "Root.WillAppear", "Root.DidAppear" }, log);
            Assert.True(root.viewObject.activeSelf);

            log.Clear();
            nav.pushViewController(game);
            Assert.Equal(new[] { "Root.WillDis", "Game.WillAppear", "Root.DidDis", "Game.DidAppear" }, log);
            Assert.False(root.viewObject.activeSelf);

            log.Clear();
            // Pushing a pop-up returns the pushed controller. The screen beneath gets WillDis but
            // no DidDis, and stays active.
            Assert.Same(popUp, nav.pushViewControllerPopup(popUp));
            Assert.Equal(new[] { "Game.WillDis", "PopUp.WillAppear", "PopUp.DidAppear" }, log);
            Assert.True(game.viewObject.activeSelf);

            log.Clear();
            NavigationController.CurrentViewBackAction();
            NavigationController.popView();
            // The back action runs before the pop. Popping the pop-up disappears and unloads it,
            // and re-appears Game without a second Game.WillDis.
            Assert.Equal(new[] { "PopUp.Back", "PopUp.WillDis", "Game.WillAppear", "PopUp.DidDis", "PopUp.Unload", "Game.DidAppear" }, log);

            log.Clear();
            nav.pushViewControllerPopup(new Screen("Invite", log));
            log.Clear();
            nav.popToRootController();
            // Pop to root disappears and unloads every screen above the root, top first, before
            // the root's DidAppear.
            Assert.Equal(new[] { "Invite.WillDis", "Root.WillAppear", "Invite.DidDis", "Invite.Unload", "Game.DidDis", "Game.Unload", "Root.DidAppear" }, log);

            log.Clear();
            // With only the root on the stack, popping changes nothing and logs nothing.
            nav.popViewController();
            Assert.Empty(log);
        }
    }
}
