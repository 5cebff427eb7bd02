/*
 * Holds the state the conversion dialog binds to: the chosen project file path, the device name
 * and parsed project read from it, a feedback message with its visibility, and a validity flag.
 * ProjectFilePath, FeedbackMessage and DeviceName raise PropertyChanged only when the value
 * actually changes. Valid and FeedbackMessageVisibility raise it on every assignment, and
 * GCCProject never raises it. The dialog listens to these events and revalidates the project
 * whenever ProjectFilePath changes.
 */
using System.ComponentModel;
using Toolchain.XC8ToolchainProvider.XC8Common.GCCProject;
using System.Windows;

namespace ConvertAVRtoXC8Wizard
{
    public sealed class AVRGccProjectData : INotifyPropertyChanged, IAVRGccProjectData
    {
        string projectFilePath;
        string deviceName;
        string feedbackMessage;
        IGCCProject gccProject;
        bool isValid;
        Visibility feedbackMessageVisibility = Visibility.Hidden;

        public event PropertyChangedEventHandler PropertyChanged;

        public string ProjectFilePath
        {
            get { return projectFilePath; }
            set
            {
                // Uses ordinal string equality, so picking the same path again raises no event and
                // does not trigger another validation.
                if (value != projectFilePath)
                {
                    projectFilePath = value;
                    OnPropertyChanged("ProjectFilePath");
                }
            }
        }


        public string FeedbackMessage
        {
            get { return feedbackMessage; }
            set
            {
                if (value != feedbackMessage)
                {
                    this.feedbackMessage = value;
                    OnPropertyChanged("FeedbackMessage");
                }
            }
        }

        public string DeviceName
        {
            get { return deviceName; }
            set
            {
                if (value != deviceName)
                {
                    deviceName = value;
                    OnPropertyChanged("DeviceName");
                }
            }
        }

        public bool Valid
        {
            get { return isValid; }
            set
            {
                // Raises the event even when the value is unchanged, unlike the string properties
                // above.
                isValid = value;
                OnPropertyChanged("Valid");
            }
        }

        public IGCCProject GCCProject
        {
            get { return gccProject; }
            set
            {
                // Raises no change notification, so anything bound to GCCProject is not refreshed
                // when it is replaced.
                this.gccProject = value;
            }
        }

        public Visibility FeedbackMessageVisibility
        {
            get { return feedbackMessageVisibility; }
            set
            {
                this.feedbackMessageVisibility = value;
                OnPropertyChanged("FeedbackMessageVisibility");
            }
        }
        private void OnPropertyChanged(string name)
        {
            // Reads the event into a local first, so a handler removed between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

    }

}
