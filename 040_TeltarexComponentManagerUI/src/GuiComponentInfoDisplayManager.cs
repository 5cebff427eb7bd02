/*
 * Shows pending component changes in a modal window and returns whether the user accepted them.
 * The Context string picks the window: "ComponentVersionSwitch" opens a
 * ComponentChangeInfoControl, and any other value opens a FileChangeInfoControl. Both are driven
 * by a FileChangeInfoVm built from the stored manager, title, description, context and device
 * name.
 */
using System.Collections.Generic;
using Teltarex.ComponentManagerUI.View;
using Teltarex.ComponentManagerUI.ViewModel;
using ObvaFen.Services.Pack;

namespace Teltarex.ComponentManagerUI
{
    public class GuiComponentInfoDisplayManager : IGuiComponentInfoDisplayManager
    {
        private IProjectComponentManager _componentManager;

        public GuiComponentInfoDisplayManager(IProjectComponentManager componentManager, string title, string description, string context, string deviceName)
        {
            DeviceName = deviceName;
            Title = title;
            Description = description;
            _componentManager = componentManager;
            Context = context;
        }

        public string Title { get; private set; }

        public string DeviceName { get; private set; }

        public string Description { get; private set; }

        public string Context { get; private set; }

        /// <summary>
        /// In the version-switch path the selection stays an empty list; otherwise it is read from
        /// the window after it closes. A null result from ShowModal counts as rejection.
        /// </summary>
        public bool Show(IEnumerable<GuiComponentInfo> guiComponentInfos, out List<ComponentContext> selectedPackInfo)
        {
            selectedPackInfo = new List<ComponentContext>();
            if (Context == "ComponentVersionSwitch")
            {
                return ShowComponentSwitch(guiComponentInfos);
            }
            else
            {
                var fileChangeWindow = new FileChangeInfoControl();
                fileChangeWindow.Init(new FileChangeInfoVm(_componentManager, Title, Description, guiComponentInfos, Context, DeviceName));

                var result = fileChangeWindow.ShowModal();
                selectedPackInfo = fileChangeWindow.SelectedComponentsPackContext;
                return result ?? false;
            }
        }

        public bool Show(IEnumerable<GuiComponentInfo> guiComponentInfos)
        {
            if (Context == "ComponentVersionSwitch")
            {
                return ShowComponentSwitch(guiComponentInfos);
            }
            else
            {
                var fileChangeWindow = new FileChangeInfoControl();
                fileChangeWindow.Init(new FileChangeInfoVm(_componentManager, Title, Description, guiComponentInfos, Context, DeviceName));

                var result = fileChangeWindow.ShowModal();
                return result ?? false;
            }
        }
        /// <summary>
        /// Ignores any pack selection and returns only the dialog result, with null counting as
        /// false.
        /// </summary>
        public bool ShowComponentSwitch(IEnumerable<GuiComponentInfo> guiComponentInfos)
        {
                var fileChangeWindow = new ComponentChangeInfoControl();
                fileChangeWindow.Init(new FileChangeInfoVm(_componentManager, Title, Description, guiComponentInfos, Context, DeviceName));

                var result = fileChangeWindow.ShowModal();
                return result ?? false;
        }
    }
}
