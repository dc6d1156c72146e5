/*
 * Holds installation progress for binding: a value measured against a maximum that starts at 100,
 * and a progress state. Update sets both together and Reset returns them to 0 and None.
 */
using QuareFen.AppCenter.Installations;
using Prism.Mvvm;

namespace QuareFen.AppCenter.ViewModels
{
    public class InstallationProgressViewModel : BindableBase
    {
        private uint value;
        /// <summary>
        /// With the maximum at 100, the percentage passed to Update maps straight onto it; for
        /// example, 40 means 40 of 100.
        /// </summary>
        private uint maximum = 100;
        private InstallationProgressState progressState;

        public uint Value
        {
            get => value;
            private set => SetProperty(ref this.value, value);
        }

        public uint Maximum
        {
            get => maximum;
            private set => SetProperty(ref maximum, value);
        }

        public InstallationProgressState ProgressState
        {
            get => progressState;
            set
            {
                // SetProperty returns true only on a real change, and only then is the derived
                // IsPreparingOrQueued flag re-announced so bindings to it refresh.
                if (SetProperty(ref progressState, value))
                {
                    RaisePropertyChanged(nameof(IsPreparingOrQueued));
                }
            }
        }

        public bool IsPreparingOrQueued => ProgressState == InstallationProgressState.Preparing ||
                                           ProgressState == InstallationProgressState.Queued;

        public void Update(uint percentage, InstallationProgressState progressState)
        {
            Value = percentage;
            ProgressState = progressState;
        }

        public void Reset()
        {
            Value = 0;
            ProgressState = InstallationProgressState.None;
        }
    }
}
