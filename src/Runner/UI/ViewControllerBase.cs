/*
 * Base for screen controllers: it holds the UI root, the instantiated view object and the
 * navigation controller, and offers appear and disappear hooks; only the did-hooks act, activating
 * or deactivating the view.
 */
using System;
using UnityEngine;

namespace Runner.UI
{
    public class ViewControllerBase
    {
        public UIRoot m_uiRoot;
        private GameObject _viewObject;
        private NavigationController m_navigationController;

        public GameObject viewObject
        {
            get
            {
                return _viewObject;
            }
            set
            {
                _viewObject = value;
            }
        }

        /// <summary>
        /// Must be set before any handler that calls popViewController or pushViewControllerPopup
        /// runs.
        /// </summary>
        public NavigationController navigationController
        {
            get { return m_navigationController; }
            set { m_navigationController = value; }
        }

        public virtual void viewWillBackAction()
        {
        }

        public virtual void viewWillAppear()
        {
        }

        public virtual void viewDidAppear()
        {
            viewObject.SetActive(true);
        }

        public virtual void viewWillDisAppear()
        {
        }

        public virtual void viewDidDisAppear()
        {
            viewObject.SetActive(false);
        }

        public virtual void loadView(string name)
        {
            // Instantiates a prefab from Resources by name, parents it to the root and resets its
            // local scale to 1, so parenting does not change its size.
            viewObject = (GameObject)UnityEngine.Object.Instantiate(Resources.Load(name));
            viewObject.transform.parent = m_uiRoot.transform;
            viewObject.transform.localScale = new Vector3(1, 1, 1);
        }

        public virtual void unloadView()
        {
            UnityEngine.Object.Destroy(viewObject);
        }
    }
}
