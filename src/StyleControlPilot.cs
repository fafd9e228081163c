/*
 * Applies the rider style from GUISettingss.riderStyle to every child renderer at Start;
 * ChangeStyle can apply another index later.
 */
using UnityEngine;
using System;

[Serializable]
public class StyleControlPilot : MonoBehaviour
{
    public Material[] styles1;
    public Material[] styles2;

    public StyleControlPilot() {}

    public virtual void Start ()
    {
        ChangeStyle(GUISettingss.riderStyle);
    }

    /// <summary>
    /// Renderers with one material get styles1[newStyle], those with two get styles1 and styles2 at
    /// that index, and all others are left alone; newStyle must be a valid index, and with no
    /// styles1 the component removes itself.
    /// </summary>
    public virtual void ChangeStyle(int newStyle)
    {
        if(styles1 == null || styles1.Length == 0)
        {
            Destroy(this);
            return;
        }
        Component[] renderers = this.gameObject.GetComponentsInChildren(typeof(Renderer));
        for(int i = 0, i_len = renderers.Length; i < i_len; i++)
        {
            if(((Renderer) renderers[i]).materials.Length == 1)
            {
                ((Renderer) renderers[i]).material = styles1[newStyle];
            }
            if(((Renderer) renderers[i]).materials.Length == 2)
            {
                ((Renderer) renderers[i]).materials = new Material[] {styles1[newStyle], styles2[newStyle]};
            }
        }
    }
}
