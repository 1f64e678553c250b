/*
 * Creates in code the object tree of one GrpcStreamView screen, so the scripts can run without a
 * scene file. Build hangs everything from a Canvas root and returns the view; Program.Main calls
 * it before Player.Wake. Add makes a named child and returns either its Transform or a new
 * component of the asked type. Label is Add plus a text. Rows makes a list container with its own
 * DynamicScrollView and a fixed number of hidden row views, and wires each row through a callback.
 */
using System;
using DefaultNamespace;
using Mosframe;
using MrGrpcStreamView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds one screen's objects as its scene would, with every field the scripts use set.
    /// Sprites are blank placeholders.
    /// </summary>
    public static class ExampleScene
    {
        /// <summary>
        /// Row views made for the status log. The DynamicScrollView used here only switches
        /// existing child rows on or off, so with 20 rows a log of 25 entries shows entries 0 to
        /// 19.
        /// </summary>
        public const int STATUS_ROW_COUNT = 20;
        /// <summary>
        /// Likewise, at most 8 saved connections get a row.
        /// </summary>
        public const int CONNECTION_ROW_COUNT = 8;

        public static GrpcStreamView Build()
        {
            var canvas = new GameObject("Canvas").transform;
            // Program's Find and Click match objects by these names, so a command such as
            // Screen.Method reaches the view.
            var view = Add<GrpcStreamView>("Screen", Add<Transform>("Screens", canvas));
            view.transform.position = new Vector3(-0.5f, 0.5f, 0);
            view.transform.localScale = new Vector3(0.5f, 0.5f, 1);
            // originTrans is a sibling under Canvas, not a child of the view. It gets the view's
            // position and scale so both start equal, and it stays put when the view moves.
            view.originTrans = Add<Transform>("ScreenOrigin", canvas);
            view.originTrans.position = view.transform.position;
            view.originTrans.localScale = view.transform.localScale;
            view.frontParentOf4Screen = Add<Transform>("Front", canvas);
            view.fullScreenObject = Add<Transform>("FullScreen", canvas).gameObject;
            // The stream image sits on the view's own object and has no texture yet; PrintScreen
            // lists a RawImage only once it has one.
            view.streamImage = view.gameObject.AddComponent<RawImage>();
            view.fullSizeIconSprites_Up = new Sprite { name = "full-size-up" };
            view.fullSizeIconSprites_Down = new Sprite { name = "full-size-down" };
            view.fullSizeBtnSprite = Add<Image>("FullSizeButton", view.transform);
            // The button starts with the up sprite.
            view.fullSizeBtnSprite.sprite = view.fullSizeIconSprites_Up;
            view.txtStatus = Add<TMP_Text>("StatusText", view.transform);
            view.screenInfoTxt = Add<TMP_Text>("ScreenInfo", view.transform);
            view.fpsTxt = Add<TMP_Text>("Fps", view.transform);
            view.carDetectedIcon = Add<Image>("CarDetectedIcon", view.transform).gameObject;
            // Add already put an Image on the icon object, so GetComponent finds that one.
            view.carDetectedIcon.GetComponent<Image>().sprite = new Sprite { name = "car" };
            // Here a button is just an object with a text; Program.Click calls methods on whatever
            // components the object carries.
            view.btnCallAPI = Label("CallApiButton", "Call API", view.transform).gameObject;
            var toggle = Add<ButtonChildTextMeshProSetter>("ApiToggle", view.transform);
            // The label must be the toggle's first child, because SetTextColorFirstChild reads
            // GetChild(0).
            Label("ApiToggleText", "API", toggle.transform);
            view.btnCallAPIToggle = toggle.gameObject;

            view.statusObj = Add<Transform>("StatusPanel", view.transform).gameObject;
            // Hidden at start; its rows are still built under it.
            view.statusObj.SetActive(false);
            // The type arguments are container, item model and row view. The callback points each
            // row at the container, whose GetItem the row reads. It also gives the row its text,
            // its icon and the sprite and colour pairs for error, warning and info.
            view.statusLogItemContainer = Rows<MosScrollVeiwItemContainer, StatusModel, Item_Status>("Status", STATUS_ROW_COUNT, view.statusObj.transform, (container, row) =>
            {
                row.itemContainer = container;
                row.txtMessage = row.gameObject.AddComponent<TMP_Text>();
                row.icon = row.gameObject.AddComponent<Image>();
                (row.iconSprError, row.colorError) = (new Sprite { name = "error" }, new Color(1, 0, 0));
                (row.iconSprWarning, row.colorWarning) = (new Sprite { name = "warning" }, new Color(1, 0.8f, 0));
                (row.iconSprInfo, row.colorInfo) = (new Sprite { name = "info" }, Color.white);
            });

            view.connectionInputs = Add<Transform>("ConnectionInputs", view.transform).gameObject;
            view.inputHost = Add<TMP_InputField>("InputHost", view.connectionInputs.transform);
            view.inputPort = Add<TMP_InputField>("InputPort", view.connectionInputs.transform);
            // The pool gets the same two input field objects as the view, not new ones.
            var pool = Add<ConnetionInfoPool>("SavedConnections", view.connectionInputs.transform);
            (pool.inputHost, pool.inputPort) = (view.inputHost, view.inputPort);
            pool.scrollViewPanel = Add<Transform>("ConnectionListPanel", pool.transform).gameObject;
            // The saved-connections list starts hidden.
            pool.scrollViewPanel.SetActive(false);
            // Plain text rows: each row gets the container and a TMP_Text for the item's Content.
            pool.scrollViewItemContainer = Rows<MosScrollViewBaseItemContainer, MosScrollViewBaseItem, Item_BaseItem>("Connection", CONNECTION_ROW_COUNT, pool.scrollViewPanel.transform, (container, row) =>
            {
                row.itemContainer = container;
                row.txtContent = row.gameObject.AddComponent<TMP_Text>();
            });
            view.connectionInfoScrollView = pool;

            view.screenMenuBtn = Add<ScreenMenuButton>("MenuButton", view.transform);
            // The menu is one text naming its four choices. It is a child of the menu button,
            // which ScreenMenuButton.ResetView hides.
            view.screenMenuBtn.menu = Label("Menu", "Start Stop Status Reset", view.screenMenuBtn.transform).gameObject;
            view.screenLoading = Add<ScreenLoading>("Loading", view.transform);
            view.screenLoading.txtLoading = view.screenLoading.gameObject.AddComponent<TMP_Text>();
            // Hidden until ScreenLoading.Show activates it.
            view.screenLoading.gameObject.SetActive(false);
            // The alert hangs from Canvas, beside Screens, not from the view.
            view.simpleAlert = Add<SimpleAlert>("Alert", canvas);
            view.simpleAlert.txtTitle = Add<TMP_Text>("AlertTitle", view.simpleAlert.transform);
            view.simpleAlert.txtMessage = Add<TMP_Text>("AlertMessage", view.simpleAlert.transform);
            view.simpleAlert.txtFirstButton = Add<TMP_Text>("AlertFirstButton", view.simpleAlert.transform);
            view.simpleAlert.txtSecondButton = Add<TMP_Text>("AlertSecondButton", view.simpleAlert.transform);
            // Hidden until ShowConfirmDialogueWithTwoButtons activates it.
            view.simpleAlert.gameObject.SetActive(false);
            return view;
        }

        /// <summary>
        /// Makes a child named name under parent. Every GameObject already has a Transform, so for
        /// T = Transform the cast gives the object's own one. For any other T the cast gives null
        /// and a new T is added. Add&lt;Transform&gt;("Front", canvas) thus returns Front's
        /// transform, while Add&lt;Image&gt; returns a fresh Image.
        /// </summary>
        private static T Add<T>(string name, Transform parent) where T : Component, new()
        {
            var gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent);
            return gameObject.transform as T ?? gameObject.AddComponent<T>();
        }

        /// <summary>
        /// A text child with its text set at once; PrintScreen shows it in quotes.
        /// </summary>
        private static TMP_Text Label(string name, string text, Transform parent)
        {
            var label = Add<TMP_Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>
        /// A container of rows, "{name}List", with its DynamicScrollView and count hidden row views,
        /// "{name}Row0" on, which the view shows as it needs.
        /// </summary>
        private static T Rows<T, TItem, TRow>(string name, int count, Transform parent, Action<T, TRow> setUp)
            where T : MosScrollViewItemContainerBase<TItem>, new() where TItem : class where TRow : Component, new()
        {
            var container = Add<T>($"{name}List", parent);
            // The scroll view sits on the container's own object, so the rows made below are its
            // children. refresh walks them in order, matching index i to row i.
            container.scrollView = container.gameObject.AddComponent<DynamicScrollView>();
            for (var i = 0; i < count; i++)
            {
                // For 20 status rows the names run from StatusRow0 to StatusRow19.
                var row = Add<TRow>($"{name}Row{i}", container.transform);
                setUp(container, row);
                // Every row starts hidden; UpdateUI sets totalItemCount, and refresh shows that
                // many rows from the first.
                row.gameObject.SetActive(false);
            }
            return container;
        }
    }
}
