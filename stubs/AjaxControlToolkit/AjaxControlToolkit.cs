// Stand-in for AjaxControlToolkit, which no package registry here serves. It holds only the
// members that QuariRio's MultiDropdownExtender uses, written from how the extender uses them:
// the attributes it is marked with, and an ExtenderControlBase that keeps property values in view
// state and turns the marked properties into the client behaviour's $create call.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web.UI;

namespace AjaxControlToolkit
{
    // The extender's behaviour calls none of the toolkit's scripts, so nothing reads this.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequiredScriptAttribute : Attribute
    {
        /// <summary>
        /// The extender type is discarded here, whereas the toolkit's attribute keeps it so that
        /// the named type's scripts are loaded before the extender's own.
        /// </summary>
        public RequiredScriptAttribute(Type extenderType)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ClientScriptResourceAttribute : Attribute
    {
        public ClientScriptResourceAttribute(string componentType, string resourcePath)
        {
            ComponentType = componentType;
            ResourcePath = resourcePath;
        }

        public string ComponentType { get; private set; }

        public string ResourcePath { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExtenderControlPropertyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ExtenderControlEventAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ElementReferenceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientPropertyNameAttribute : Attribute
    {
        public ClientPropertyNameAttribute(string propertyName)
        {
            PropertyName = propertyName;
        }

        public string PropertyName { get; private set; }
    }

    // Named only in RequiredScript attributes.
    public class CommonToolkitScripts
    {
    }

    public class TimerScript
    {
    }

    public class PopupExtender
    {
    }

    public abstract class ExtenderControlBase : ExtenderControl
    {
        protected T GetPropertyValue<T>(string propertyName, T nullValue)
        {
            object value = ViewState[propertyName];
            return value == null ? nullValue : (T)value;
        }

        protected void SetPropertyValue<T>(string propertyName, T value)
        {
            ViewState[propertyName] = value;
        }

        private ClientScriptResourceAttribute ScriptResource
        {
            get { return (ClientScriptResourceAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ClientScriptResourceAttribute)); }
        }

        protected override IEnumerable<ScriptDescriptor> GetScriptDescriptors(Control targetControl)
        {
            ScriptBehaviorDescriptor descriptor = new ScriptBehaviorDescriptor(ScriptResource.ComponentType, targetControl.ClientID);
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                bool isEvent = property.IsDefined(typeof(ExtenderControlEventAttribute), true);
                if (!isEvent && !property.IsDefined(typeof(ExtenderControlPropertyAttribute), true))
                {
                    continue;
                }
                ClientPropertyNameAttribute clientName = (ClientPropertyNameAttribute)Attribute.GetCustomAttribute(property, typeof(ClientPropertyNameAttribute));
                string name = clientName == null ? property.Name : clientName.PropertyName;
                object value = property.GetValue(this, null);
                if (isEvent)
                {
                    if (!String.IsNullOrEmpty((string)value))
                    {
                        descriptor.AddEvent(name, (string)value);
                    }
                }
                else if (property.IsDefined(typeof(ElementReferenceAttribute), true))
                {
                    Control element = FindControlOutwards((string)value);
                    if (element != null)
                    {
                        descriptor.AddElementProperty(name, element.ClientID);
                    }
                }
                else
                {
                    descriptor.AddProperty(name, value);
                }
            }
            yield return descriptor;
        }

        protected override IEnumerable<ScriptReference> GetScriptReferences()
        {
            // Only the extender's own script is referenced. The toolkit also adds the scripts of
            // each type named in RequiredScript attributes.
            yield return new ScriptReference(ScriptResource.ResourcePath, GetType().Assembly.FullName);
        }

        private Control FindControlOutwards(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                return null;
            }
            for (Control container = NamingContainer; container != null; container = container.NamingContainer)
            {
                Control found = container.FindControl(id);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}

namespace AjaxControlToolkit.Design
{
    // Design-time support lives in Visual Studio's designer host, which is not rebuilt here.
    public class ExtenderControlBaseDesigner<T> where T : ExtenderControlBase
    {
    }
}
