/*
 * Keeps a beacon item view in step with its view model. When the binding context changes, it moves
 * its event subscriptions from the old model to the new one, then runs both handlers once to draw
 * the current state. Property changes recolour the rbvErros indicator and rebind the sensors grid.
 * Changes to the connection stack reattach the progress bar to the newest download action, which
 * then drives the bar through its Percent.
 */
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Actions;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.Models.ViewModels;
using System;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BeaconDataTemplate : ContentView
    {
        public BeaconDataTemplate()
        {
            InitializeComponent();
        }

        public BrinolorBeacon_v0_VM VM { get; private set; }

        protected override void OnBindingContextChanged()
        {
            if (VM != null)
            {
                VM.ConnectionStack.CollectionChanged -= ConnectionStack_CollectionChanged;
                VM.PropertyChanged -= VM_PropertyChanged;
            }

            VM = (BrinolorBeacon_v0_VM)this.BindingContext;

            if (VM != null)
            {
                // Removing before adding leaves at most one subscription, even if this model
                // already carried the handler.
                VM.ConnectionStack.CollectionChanged -= ConnectionStack_CollectionChanged;
                VM.ConnectionStack.CollectionChanged += ConnectionStack_CollectionChanged;

                VM.PropertyChanged -= VM_PropertyChanged;
                VM.PropertyChanged += VM_PropertyChanged;
            }

            // Null arguments make VM_PropertyChanged take every branch, and the collection handler
            // ignores its arguments, so the whole view is redrawn even when VM is null.
            ConnectionStack_CollectionChanged(null, null);
            VM_PropertyChanged(null, null);

            base.OnBindingContextChanged();
        }

        private void VM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e == null || e.PropertyName == "ConnectionStack")
            {
                // The update is queued to the main thread, so VM is read when it runs, not when
                // the event fired.
                Device.BeginInvokeOnMainThread(() =>
                {
                    var cs = VM?.ConnectionStack;
                    // A missing stack or any critical error gives the third colour; otherwise the
                    // colour shows whether sensor data was downloaded.
                    if (cs != null && cs.CriticalError == null)
                    {
                        if (cs.HasDownloadedDataSensors) rbvErros.Color = Color.FromHex("#9BC442");
                        else rbvErros.Color = Color.FromHex("#CFCDCE");
                    }
                    else rbvErros.Color = Color.FromHex("#E95235");
                });
            }

            if (e == null || e.PropertyName == "ScanRecord" || e.PropertyName == "SensorsOn")
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Clearing first forces bindings to re-evaluate, since assigning the same
                    // object again would not.
                    grSensors.BindingContext = null;
                    grSensors.BindingContext = VM;
                });
            }
        }

        public void RefreshLabel(Label t_Label)
        {
            var bc = t_Label.BindingContext;
            t_Label.BindingContext = null;
            t_Label.BindingContext = bc;
        }

        public DownloadDataBase LastDownloadAction { get; private set; }
        private void ConnectionStack_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (LastDownloadAction != null)
            {
                LastDownloadAction.PropertyChanged -= LastDownloadAction_PropertyChanged;
                // The bar is reset to zero so it stays empty when the stack holds no download
                // action.
                pbProgress.Progress = 0;
            }
            // Takes the most recently added download action, or null when there is none.
            LastDownloadAction = VM?.ConnectionStack.LastOrDefault(q => q is DownloadDataBase) as DownloadDataBase;

            if (LastDownloadAction != null)
            {
                LastDownloadAction.PropertyChanged += LastDownloadAction_PropertyChanged;
                pbProgress.Progress = LastDownloadAction.Percent;
            }
        }

        private void LastDownloadAction_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Percent")
                pbProgress.Progress = (sender as DownloadDataBase).Percent;
        }
    }
}
