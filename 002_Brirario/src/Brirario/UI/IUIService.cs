/*
 * UI service contract: panels and HUDs are pushed by name and popped without one, items are
 * created by name, and each call takes an optional callback that receives the new object so it can
 * be set up.
 */
using System;
using UnityEngine;
using DradeLio;
using Brirario.Utils;

namespace Brirario.UI
{
    public interface IUIService : IService
    {
        void PushPanel<PanelType>(string name, Action<PanelType> init = null) where PanelType : class, IUIPanel;

        void PushPanel(string name, Action<IUIPanel> init = null);

        void PopPanel();

        void PushHUD<PanelType>(string name, Action<PanelType> init = null) where PanelType : class, IUIHUD;

        void PushHUD(string name, Action<IUIHUD> init = null);

        void PopHUD();

        void CreateItem<ItemType>(string name, Action<ItemType> init = null) where ItemType : MonoBehaviour;
    }
}
