/*
 * Keeps one UI root that persists across scene loads and holds dialog instances as its direct
 * children, and shows, reuses, closes and positions them by name. ShowDialog looks up a prefab in
 * UIPrefabs by name. It then takes back a closing child, returns a live unique one, recycles an
 * inactive one, or instantiates a new one. CloseDialog calls OnClose and records PrevDialog.
 * Children are matched by their name with "(Clone)" removed. The class also toggles an input
 * blocker, drives a scrim animator, calls a static Java method for some dialog names, and maps
 * normalized positions into UI units.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelvaLia
{
    public class UIManager : MonoBehaviour
    {
        [SerializeField]
        private Animator UIScrim = null;

        [SerializeField]
        private GameObject InputBlocker = null;

        [SerializeField]
        private List<UIDialogBase> UIPrefabs = new List<UIDialogBase>();

        /// <summary>
        /// This is set only by the first instance whose Canvas has a world camera, and stays null
        /// otherwise.
        /// </summary>
        private static Camera s_uiCamera;
        public static Camera UICamera
        {
            get { return s_uiCamera; }
        }

        public static UIManager singleton;
        public string PrevDialog { get; private set; }
        public string CurrDialog { get; private set; }

        private void Awake()
        {       
            // The first instance becomes the singleton and, with its canvas camera, survives scene
            // loads. Later copies destroy themselves before InitializeUI, so preloaded dialogs are
            // not built twice.
            if (singleton == null)
            {
                DontDestroyOnLoad(gameObject);

                var canvas = GetComponent<Canvas>();

                if (canvas.worldCamera != null)
                {
                    DontDestroyOnLoad(canvas.worldCamera.gameObject);
                    s_uiCamera = canvas.worldCamera;
                }

                singleton = this;
            }
            else if (singleton != this)
            {
                Destroy(gameObject);
                return;
            }

            InitializeUI();

            // Calls a static method on the named Java class through Unity's Android bridge, once
            // for the surviving instance.
            new AndroidJavaClass( "com.hwgame.pro.MainActivity" ).CallStatic( "ShowMsg", "main" );
        }

        protected virtual void InitializeUI()
        {
            EnableInput();

            for (int i = 0; i < this.UIPrefabs.Count; ++i)
            {
                UIDialogBase uiPrefab = this.UIPrefabs[i];

                // Preloaded prefabs are built now and parked inactive under this manager. The
                // first ShowDialog then finds them with GetChildDialog(name, false) and reuses
                // them instead of instantiating.
                if (uiPrefab.BaseSettings.IsPreloaded)
                {
                    UIDialogBase dialog = Instantiate(uiPrefab);
                    this.ParentAndPositionDialog(dialog);
                    dialog.gameObject.SetActive(false);
                }
            }
        }

        public void DisableInput()
        {
            if (InputBlocker != null)
            {
                InputBlocker.SetActive(true);
                // As the last sibling, the blocker draws above every other child of its parent, so
                // it catches the input meant for them.
                InputBlocker.transform.SetAsLastSibling();
            }
        }

        public void EnableInput()
        {
            if (InputBlocker != null)
            {
                InputBlocker.SetActive(false);
            }
        }

        public bool IsDialogShowing(string dialogName)
        {
            // Any active child with that name counts as showing, including one that is still
            // closing.
            return GetChildDialog(dialogName, true) != null;
        }

        public bool IsDialogClosing(string dialogName)
        {
            UIDialogBase dialogToCheck = GetChildDialog(dialogName, true);
            return dialogToCheck != null && dialogToCheck.isClosing;
        }

        public bool IsDialogOpening(string dialogName)
        {
            UIDialogBase dialogToCheck = GetChildDialog(dialogName, true);
            return dialogToCheck != null && dialogToCheck.isOpening;
        }

        public UIDialogBase ShowDialog(string dialogName, object parameter = null, Transform parent = null)
        {
            // These three names send a message to the Java side before the dialog is shown, even
            // when no prefab matches the name.
            if (dialogName.Equals("TitleUI"))
            {
                new AndroidJavaClass("com.hwgame.pro.MainActivity").CallStatic("ShowMsg", "x_main");
            }
            else if (dialogName.Equals("GarageUI"))
            {
                new AndroidJavaClass("com.hwgame.pro.MainActivity").CallStatic("ShowMsg", "car");
            }
            else if (dialogName.Equals("ResultsDialog2"))
            {
                new AndroidJavaClass("com.hwgame.pro.MainActivity").CallStatic("ShowMsg", "result");
            }

            return ShowDialog(GetPrefabFromName(dialogName), parameter, parent);
        }

        private UIDialogBase ShowDialog(UIDialogBase prefab, object parameter = null, Transform parent = null)
        {
            // An unknown name gives a null prefab from GetPrefabFromName, so the caller gets null
            // and no dialog changes.
            if (prefab == null)
            {
                // Something went wrong.
                return null;
            }

            UIDialogBase dialogToReuse = null;
            // A dialog that is still active but closing is taken back and gets OnShow again,
            // instead of being duplicated.
            if (IsDialogClosing(prefab.name))
            {
                // We need to reactivate this dialog.
                dialogToReuse = GetChildDialog(prefab.name, true);
            }

            if (dialogToReuse == null && prefab.BaseSettings.IsUnique)
            {
                // We only want one instance of this dialog, check to see if it's active.
                UIDialogBase dialog = GetChildDialog(prefab.name, true);

                // A unique dialog that is open and not closing is returned as it is, without
                // OnShow, so the parameter is ignored.
                if (dialog != null)
                {
                    if (dialog.trackTransition)
                    {
                        CurrDialog = prefab.name;
                    }

                    return dialog;
                }
            }

            if (dialogToReuse == null)
            {
                // See if it's inactive, if so we can recycle it.
                dialogToReuse = GetChildDialog(prefab.name, false);
            }

            // A reused instance keeps its current parent and position; the parent argument applies
            // only to new instances.
            if (dialogToReuse != null)
            {
                dialogToReuse.gameObject.SetActive(true);
                dialogToReuse.OnShow(parameter);

                if (dialogToReuse.trackTransition)
                {
                    CurrDialog = prefab.name;
                }

                return dialogToReuse;
            }

            // Instantiate a new dialog.
            UIDialogBase newDialog = Instantiate(prefab);
            this.ParentAndPositionDialog(newDialog, parent);

            newDialog.OnShow(parameter);

            // CurrDialog changes only for dialogs with trackTransition, so untracked popups leave
            // it pointing at the last tracked dialog.
            if(newDialog.trackTransition)
            {
                CurrDialog = prefab.name;
            }

            return newDialog;
        }

        public void ParentAndPositionDialog(UIDialogBase dialog, Transform parent = null)
        {
            // A 3D dialog always goes under this manager, whatever parent is given. The parent
            // only supplies a world position, and the dialog's scale and rect are left untouched.
            if (dialog is UI3DDialogBase)
            {
                dialog.transform.SetParent(transform);
                // Without a parent it sits where a 2D dialog does, at this manager.
                dialog.transform.position = (parent != null ? parent : transform).position;
                return;
            }

            if (parent != null)
            {
                dialog.transform.SetParent(parent);
            }
            else
            {
                dialog.transform.SetParent(this.transform);
            }

            // A 2D dialog is reset to fill its parent: its local position is zero, its scale is
            // one, and zero offsets make its rect match its anchors.
            dialog.transform.localPosition = Vector3.zero;
            dialog.transform.localScale = Vector3.one;

            RectTransform dialogRectTransform = dialog.GetComponent<RectTransform>();
            dialogRectTransform.offsetMin = Vector2.zero;
            dialogRectTransform.offsetMax = Vector2.zero;
        }

        public void SwapDialogs(string dialogNameToShow, string dialogNameToClose, object parameter = null)
        {
            // Because the close runs first, PrevDialog, when tracked, is updated before the shown
            // dialog sets CurrDialog.
            CloseDialog(dialogNameToClose);
            ShowDialog(dialogNameToShow, parameter);
        }

        public void ToggleDialog(string dialogName, object parameter = null)
        {
            bool isDialogShowing = IsDialogShowing(dialogName);
            bool isDialogClosing = IsDialogClosing(dialogName);

            // A dialog that is mid-close counts as not open, so toggling it shows it again instead
            // of closing it a second time.
            if (isDialogShowing && !isDialogClosing)
            {
                CloseDialog(dialogName);
            }
            else
            {
                ShowDialog(dialogName, parameter);
            }
        }

        public bool CloseDialog(string dialogName)
        {
            if (dialogName.Equals("TitleUI"))
            {
                new AndroidJavaClass("com.hwgame.pro.MainActivity").CallStatic("ShowMsg", "x_other");
            }

            // Only an active child is closed; an inactive or missing one makes this return false.
            return CloseDialog(GetChildDialog(dialogName, true));
        }

        public bool CloseDialog(UIDialogBase dialogToClose)
        {
            if (dialogToClose != null)
            {
                // This method neither deactivates nor destroys the dialog; what happens on close
                // is left to the dialog.
                dialogToClose.OnClose();

                if (dialogToClose.trackTransition)
                {
                    // Instantiate adds "(Clone)" to instance names; stripping it turns
                    // "GarageUI(Clone)" into "GarageUI", so PrevDialog holds the prefab name.
                    PrevDialog = dialogToClose.name.Replace("(Clone)", string.Empty);
                }

                return true;
            }

            return false;
        }

        public void ShowScrim()
        {
            if (UIScrim != null)
            {
                // The trigger is set only when layer 0 is not already in that state, so repeated
                // calls do not leave a trigger pending to fire later.
                if (!UIScrim.GetCurrentAnimatorStateInfo(0).IsName("Show"))
                {
                    UIScrim.SetTrigger("Show");
                }
            }
        }

        public void CloseScrim()
        {
            if (UIScrim != null)
            {
                if (!UIScrim.GetCurrentAnimatorStateInfo(0).IsName("Close"))
                {
                    UIScrim.SetTrigger("Close");
                }
            }
        }

        private UIDialogBase GetPrefabFromName(string dialogName)
        {
            for (int i = 0; i < UIPrefabs.Count; ++i)
            {
                // The first prefab with a matching name wins; later duplicates in the list are
                // never used.
                if (UIPrefabs[i].name == dialogName)
                {
                    return UIPrefabs[i];
                }
            }

            return null;
        }

        public UIDialogBase GetChildDialog(string dialogName, bool live)
        {
            // Only direct children are searched, in sibling order. The live flag is compared with
            // activeSelf, which ignores whether the parent is active.
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);

                if (child.gameObject.activeSelf == live)
                {
                    if (child.name.Replace("(Clone)", string.Empty) == dialogName)
                    {
                        return child.GetComponent<UIDialogBase>();
                    }
                }
            }

            return null;
        }

        public void Parent3DContent(GameObject _content)
        {
            _content.transform.SetParent(transform);
            _content.transform.localPosition = Vector3.zero;
            _content.transform.localScale = Vector3.one;
        }

        public Transform Parent3D()
        {
            return transform;
        }

        public Vector3 GetUIPosFromNormalizedPos(Vector3 _normalizedGameUIPosition)
        {
            // The shift centres the 0..1 range on zero, and the result is scaled to a 1000 by 1200
            // area in portrait or 1200 by 1000 in landscape, at z 15. For example, (0.75, 0.5) in
            // landscape gives (300, 0, 15).
            Vector3 nForm = _normalizedGameUIPosition + new Vector3(-0.5f, -0.5f, 0.0f);

            // A square screen counts as landscape.
            if (Screen.width < Screen.height) // Portrait
            {
                return new Vector3(nForm.x * 1000.0f, nForm.y * 1200.0f, 15.0f);
            }
            else // Landscape
            {
                return new Vector3(nForm.x * 1200.0f, nForm.y * 1000.0f, 15.0f);
            }
        }

        public static Vector3 GetObjectNormalizedPosition(Vector3 _worldPos)
        {
            // Uses the camera stored in Awake. Dividing by the screen size maps the visible screen
            // to 0..1 on x and y, and z stays the depth from the camera.
            Vector3 screenPos = s_uiCamera.WorldToScreenPoint(_worldPos);
            return new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height, screenPos.z);
        }
    }
}
