/*
 * Attaches a client-side multi-select dropdown behavior to a TextBox from the server side. Each
 * property is kept in the toolkit's property store and passed to the script behavior under its
 * client name. Two ID properties point the behavior at page elements: a list box and a bulleted
 * list. Two event properties name client functions to run when an item is selected or deselected.
 * The behavior script is embedded as a web resource, and the scripts it relies on are loaded
 * before it.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using wc = System.Web.UI.WebControls;
using AjaxControlToolkit;
[assembly: WebResource("QuariRio.MultiDropdown.MultiDropdownBehavior.js", "text/javascript")]
namespace QuariRio
{
    /// <summary>
    /// The RequiredScript attributes make the toolkit load the common, timer and popup scripts
    /// ahead of the behavior. ClientScriptResource pairs the client class name with the embedded
    /// resource name, which has to match the WebResource declaration at the top of the file.
    /// </summary>
    [AjaxControlToolkit.RequiredScript(typeof(CommonToolkitScripts))]
    [AjaxControlToolkit.RequiredScript(typeof(TimerScript))]
    [AjaxControlToolkit.RequiredScript(typeof(PopupExtender))]
    [AjaxControlToolkit.ClientScriptResource(
     "QuariRio.MultiDropdownBehavior",
     "QuariRio.MultiDropdown.MultiDropdownBehavior.js")]
    [TargetControlType(typeof(TextBox))]
    [Designer(typeof(MultiDropdownDesigner))]
    public class MultiDropdownExtender : ExtenderControlBase
    {
        /// <summary>
        /// Each CSS class property falls back to an empty string when never set, which matches its
        /// DefaultValue.
        /// </summary>
        [ExtenderControlProperty]
        [ClientPropertyName("flyoutCssClass")]
        [DefaultValue("")]
        public string FlyoutCssClass
        {
            get { return GetPropertyValue("FlyoutCssClass", ""); }
            set { SetPropertyValue("FlyoutCssClass", value); }
        }


        [ExtenderControlProperty]
        [ClientPropertyName("itemCssClass")]
        [DefaultValue("")]
        public string ItemCssClass
        {
            get { return GetPropertyValue("ItemCssClass", ""); }
            set { SetPropertyValue("ItemCssClass", value); }
        }

        [ExtenderControlProperty]
        [ClientPropertyName("itemHighlightedCssClass")]
        [DefaultValue("")]
        public string ItemHighlightedCssClass
        {
            get { return GetPropertyValue("ItemHighlightedCssClass", ""); }
            set { SetPropertyValue("ItemHighlightedCssClass", value); }
        }

        [ExtenderControlProperty]
        [ClientPropertyName("itemSelectedCssClass")]
        [DefaultValue("")]
        public string ItemSelectedCssClass
        {
            get { return GetPropertyValue("ItemSelectedCssClass", ""); }
            set { SetPropertyValue("ItemSelectedCssClass", value); }
        }

        /// <summary>
        /// The server name ends in "ItemCssClass" but the client name does not. Markup uses the
        /// server name and the script uses the client name.
        /// </summary>
        [ExtenderControlProperty]
        [ClientPropertyName("itemSelectedHighlightedCssClass")]
        [DefaultValue("")]
        public string ItemSelectedHighlightedItemCssClass
        {
            get { return GetPropertyValue("ItemSelectedHighlightedItemCssClass", ""); }
            set { SetPropertyValue("ItemSelectedHighlightedItemCssClass", value); }
        }

        [ExtenderControlProperty]
        [ClientPropertyName("disabledTooltip")]
        [DefaultValue("")]
        public string DisabledItemTooltip
        {
            get { return GetPropertyValue("DisabledItemTooltip", ""); }
            set { SetPropertyValue("DisabledItemTooltip", value); }
        }


        /// <summary>
        /// When Rows is never set, GetPropertyValue returns 10, the same value DefaultValue
        /// declares.
        /// </summary>
        [ExtenderControlProperty]
        [ClientPropertyName("rows")]
        [DefaultValue(10)]
        public int Rows
        {
            get { return GetPropertyValue("Rows", 10); }
            set { SetPropertyValue("Rows", value); }
        }

        /// <summary>
        /// ElementReference makes the client receive this value as an element reference, not as
        /// plain text. IDReferenceProperty marks the value as the ID of another control on the
        /// page.
        /// </summary>
        [ExtenderControlProperty]
        [ClientPropertyName("listBox")]
        [DefaultValue("")]
        [ElementReference]
        [IDReferenceProperty()]
        public string ListBoxId
        {
            get { return GetPropertyValue("ListBoxId", ""); }
            set { SetPropertyValue("ListBoxId", value); }
        }

        [ExtenderControlProperty]
        [ClientPropertyName("disabledList")]
        [DefaultValue("")]
        [ElementReference]
        [IDReferenceProperty()]
        public string DisabledBulletedList
        {
            get { return GetPropertyValue("DisabledBulletedList", ""); }
            set { SetPropertyValue("DisabledBulletedList", value); }
        }

        /// <summary>
        /// The string names a client function, which is attached as the handler of the behavior's
        /// itemSelected event.
        /// </summary>
        [ExtenderControlEvent]
        [ClientPropertyName("itemSelected")]
        [DefaultValue("")]
        public virtual string OnClientItemSelected
        {
            get { return GetPropertyValue<string>("OnClientItemSelected", String.Empty); }
            set { SetPropertyValue<string>("OnClientItemSelected", value); }
        }

        [ExtenderControlEvent]
        [ClientPropertyName("itemDeselected")]
        [DefaultValue("")]
        public virtual string OnClientItemDeselected
        {
            get { return GetPropertyValue<string>("OnClientItemDeselected", String.Empty); }
            set { SetPropertyValue<string>("OnClientItemDeselected", value); }
        }

      
    }
    /// <summary>
    /// Takes all its design-time support from the toolkit's generic extender designer, typed to
    /// this extender.
    /// </summary>
    internal class MultiDropdownDesigner : AjaxControlToolkit.Design.ExtenderControlBaseDesigner<MultiDropdownExtender> {
    }
}
