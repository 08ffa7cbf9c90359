using System.Collections.Generic;

namespace Runner.UI
{
    /// <summary>
    /// Stack of screen controllers. The top one is the screen in use; a screen pushed over another
    /// hides it, a pop-up pushed over another leaves it visible. Popped controllers lose their
    /// view.
    /// </summary>
    public class NavigationController
    {
        public static NavigationController sharedInstance;

        private List<ViewControllerBase> stack = new List<ViewControllerBase>();

        /// <summary>
        /// Controllers that were told viewWillDisAppear by a pop-up pushed over them but are still
        /// visible under it; they get viewDidDisAppear only if they leave the stack that way.
        /// </summary>
        private List<ViewControllerBase> coveredByPopup = new List<ViewControllerBase>();

        /// <summary>
        /// The root is shown at once and never popped.
        /// </summary>
        public NavigationController(ViewControllerBase root)
        {
            root.navigationController = this;
            stack.Add(root);
            root.viewWillAppear();
            root.viewDidAppear();
        }

        private ViewControllerBase top
        {
            get { return stack[stack.Count - 1]; }
        }

        /// <summary>
        /// Hands the hardware back key to the screen on top.
        /// </summary>
        public static void CurrentViewBackAction()
        {
            sharedInstance.top.viewWillBackAction();
        }

        public static void popView()
        {
            sharedInstance.popViewController();
        }

        /// <summary>
        /// The new screen hides the one under it.
        /// </summary>
        public void pushViewController(ViewControllerBase viewController)
        {
            ViewControllerBase hidden = top;
            viewController.navigationController = this;
            stack.Add(viewController);

            hidden.viewWillDisAppear();
            viewController.viewWillAppear();
            hidden.viewDidDisAppear();
            viewController.viewDidAppear();
        }

        /// <summary>
        /// The pop-up goes over the current screen, which stops taking input but stays visible.
        /// </summary>
        public ViewControllerBase pushViewControllerPopup(ViewControllerBase viewController)
        {
            ViewControllerBase covered = top;
            viewController.navigationController = this;
            stack.Add(viewController);
            coveredByPopup.Add(covered);

            covered.viewWillDisAppear();
            viewController.viewWillAppear();
            viewController.viewDidAppear();
            return viewController;
        }

        /// <summary>
        /// Drops every screen above the root and puts the new one right over it, so leaving the new
        /// screen returns to the root.
        /// </summary>
        public void pushViewControllerToRoot(ViewControllerBase viewController)
        {
            ViewControllerBase hidden = top;
            List<ViewControllerBase> removed = stack.GetRange(1, stack.Count - 1);
            stack.RemoveRange(1, stack.Count - 1);
            viewController.navigationController = this;
            stack.Add(viewController);

            hidden.viewWillDisAppear();
            viewController.viewWillAppear();
            hidden.viewDidDisAppear();
            coveredByPopup.Remove(hidden);
            Discard(removed);
            // A root left visible under a pop-up is hidden now that a screen covers it.
            if (coveredByPopup.Remove(stack[0]))
            {
                stack[0].viewDidDisAppear();
            }
            viewController.viewDidAppear();
        }

        public void popViewController()
        {
            if (stack.Count < 2)
            {
                return;
            }
            ViewControllerBase popped = top;
            stack.RemoveAt(stack.Count - 1);
            ViewControllerBase shown = top;
            coveredByPopup.Remove(shown);

            popped.viewWillDisAppear();
            shown.viewWillAppear();
            popped.viewDidDisAppear();
            popped.unloadView();
            shown.viewDidAppear();
        }

        public void popToRootController()
        {
            if (stack.Count < 2)
            {
                return;
            }
            ViewControllerBase popped = top;
            List<ViewControllerBase> removed = stack.GetRange(1, stack.Count - 1);
            stack.RemoveRange(1, stack.Count - 1);
            ViewControllerBase root = stack[0];
            coveredByPopup.Remove(root);

            popped.viewWillDisAppear();
            root.viewWillAppear();
            popped.viewDidDisAppear();
            Discard(removed);
            root.viewDidAppear();
        }

        /// <summary>
        /// Unloads the controllers taken off the stack, top first. The former top has already
        /// disappeared; the others are either hidden or still visible under a pop-up, and those
        /// finish disappearing first.
        /// </summary>
        private void Discard(List<ViewControllerBase> removed)
        {
            for (int i = removed.Count - 1; i >= 0; i--)
            {
                if (coveredByPopup.Remove(removed[i]))
                {
                    removed[i].viewDidDisAppear();
                }
                removed[i].unloadView();
            }
        }
    }
}
