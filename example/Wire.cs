// The start's event wiring: a control calls a method of the scene, as the Unity editor wires it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace garvoVo.Example
{
    /// <summary>
    /// Calls Handler ("Type.Method") when its object's button is clicked or its input field's edit
    /// ends, and with the new value when its toggle or slider changes: on the nearest component of
    /// that type at or above the object, else on the scene's, active or not. "Type.Method(value)" passes that value.
    /// </summary>
    public class Wire : MonoBehaviour
    {
        public string Handler;

        private void Awake()
        {
            GetComponent<Button>()?.onClick.AddListener(() => Call(null));
            GetComponent<InputField>()?.onEndEdit.AddListener(text => Call(text));
        }

        public void Call(object value)
        {
            string[] parts = Handler.Split('.', '(', ')');
            value = parts.Length > 2 ? parts[2] : value;
            Type type = Scene.Type(parts[0]);
            MethodInfo[] methods = type.GetMethods().Where(m => m.Name == parts[1]).OrderBy(m => m.GetParameters().Length == (value == null ? 0 : 1) ? 0 : 1).ToArray();
            MethodInfo method = methods[0];
            object target = null;
            for (Transform t = transform; t != null && target == null; t = t.parent)
            {
                target = t.gameObject.GetComponent(type);
            }
            target = target ?? Scene.Canvas.GetComponentsInChildren<Component>(true).FirstOrDefault(type.IsInstanceOfType);
            ParameterInfo[] parameters = method.GetParameters();
            method.Invoke(target, parameters.Length == 0 ? null : new[] { Convert.ChangeType(value, parameters[0].ParameterType) });
        }
    }
}
