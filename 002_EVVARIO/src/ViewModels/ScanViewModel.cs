/*
 * Drives a device-scan screen: it picks a connection layer from the navigation parameter or the
 * selected tab, asks the VCom service to build that layer, and starts a scan. Found devices come
 * back through the DeviceFound event into ManageDevice, and status changes come back through
 * StatusChanged into ReactToVComStatus, which updates the busy and header state. The refreshing
 * flag, the timeout counter and the Devices list are shared across these paths. PairingCleanup
 * resets all three, detaches both handlers and stops the scan, so every new scan or device
 * selection starts from an empty state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using EVVARIO.Services;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using MITEVEX.Lang.Core;

namespace EVVARIO.ViewModels
{
   public class ScanViewModel : BaseContentViewModel<ScanParameter> {
      /// <summary>
      /// Resolved from the IoC container instead of being injected; it is passed on to
      /// AnalyzerServiceFactory when a layer is built.
      /// </summary>
      private readonly IVComFactory _ProblemService;
      private readonly IMemoriesService _MemoryService;
      private PairViewModel selectedDevice;
      /// <summary>
      /// Layer the next scan will use. It is set by Prepare and by tab changes, and can differ from
      /// the layer in the parameter (BleSPP becomes GrpcOverBle).
      /// </summary>
      private e_VComLayer viewLayerSync;
      private int connectionLayerTabSync;
      private Task receiveQueueProcessor;
      private bool scannerIsRefreshing;
      /// <summary>
      /// Number of scans started since the last cleanup. ScanInMainThreadAsync keeps it across its
      /// own cleanup, and a value above 1 with no devices makes ReactToVComStatus show the info
      /// popup.
      /// </summary>
      private int scanTimeouts;
      /// <summary>
      /// Counts permission checks. ViewAppearing retries while it is below 3, and the PowerOff path
      /// retries while it is below 6.
      /// </summary>
      private int scanTriesCounter;
      /// <summary>
      /// Attempts value from the last successful permission check. It starts at -1 so the first
      /// check runs, and a value of 0 stops further checks.
      /// </summary>
      private int scanningTry;
      private bool novoTabVisibility;
      private bool usbTabVisibility;
      private bool btTabVisibility;
      private readonly ObservableCollection<PairViewModel> devices;
      private Action showInfoPopup;

      public ScanViewModel(ILoggerFactory logP, IMvxNavigationService navigationService, IUtilInfo util, IMvxMessenger messenger, IPrefService prefs, IUIDialog dialog, IVComService vcomService)
      : base(logP, navigationService, util, messenger, prefs, dialog, vcomService, true) {
         _MemoryService = Mvx.IoCProvider.Resolve<IMemoriesService>();
         _ProblemService = Mvx.IoCProvider.Resolve<IVComFactory>();
         HeaderText = LanguageManager.Instance[3104];
         FooterVisibled = true;
         MultiPurposeHeaderIcon = "connection-and-service-mode";
         MultiPurposeHeaderCommand = ScannerStartCommand;
         devices = new ObservableCollection<PairViewModel>();
         scannerIsRefreshing = false;
         scanTriesCounter = 0;
         scanTimeouts = 0;
         // A starting value of -1 passes the scanningTry != 0 test, so the first ViewAppearing
         // always asks for permissions.
         scanningTry = -1;
      }

      public override void Prepare(ScanParameter parameter) {
         try {
            var pm = string.Format("MasterPage.Prepare({0},{1})", parameter.SoftwareTag, parameter.Layer);
            LogInfo(pm);
            NovoTabVisibility = parameter.SoftwareTag != "TOOL_PROBLEM";
            UsbTabVisibility = parameter.SoftwareTag != "TOOL_PROBLEM";
            BtTabVisibility = parameter.SoftwareTag != "TOOL_BLE";
            // None maps to BleTIO and BleSPP maps to GrpcOverBle, while the tab is taken from the
            // unmapped layer. BleSPP gives tab 2, and tab 2 maps back to GrpcOverBle, so the two
            // stay consistent.
            if (parameter.Layer == e_VComLayer.None)
               viewLayerSync = e_VComLayer.BleTIO;
            else if (parameter.Layer == e_VComLayer.BleSPP)
               viewLayerSync = e_VComLayer.GrpcOverBle;
            else
               viewLayerSync = parameter.Layer;
            connectionLayerTabSync = GetTabFromLayer(parameter.Layer);
         } catch (Exception e) {
            LogError("SCVM.P()E", e);
         }
      }

      public override async void ViewAppearing() {
         try {
            base.ViewAppearing();
            // Example: on the first appearance scanTriesCounter is 0 and scanningTry is -1, so
            // permissions are checked. After three appearances, or once a check returns 0
            // attempts, the check is skipped.
            if (scanTriesCounter < 3 && scanningTry != 0) {
               LogInfo("VA USBRetry");
               var _UIDialogPermissionResult = await _Dialog.CheckPermissions(true, false, false).ConfigureAwait(false);
               if (_UIDialogPermissionResult.Success) {
                  scanningTry = _UIDialogPermissionResult.Attempts;
                  LogInfo("VA USBRetryBool " + scanningTry);
               }
               scanTriesCounter++;
            }
            // A new scan starts only when none is running and no scan has been counted since the
            // last cleanup. Otherwise the stored task reference is dropped.
            if (!scannerIsRefreshing && scanTimeouts == 0) {
               receiveQueueProcessor = new Task(RestartScan);
               receiveQueueProcessor.ConfigureAwait(false);
               receiveQueueProcessor.Start();
            } else {
               receiveQueueProcessor?.Dispose();
               receiveQueueProcessor = null;
            }
         } catch (Exception e) {
            LogError("SCVM.VA()E", e);
         }
      }

      public override void ViewDisappearing() {
         try {
            base.ViewDisappearing();
            // Cleanup runs only when there is a selection, a list entry or scan state to reset.
            if (SelectedDevice != null || Devices.Count > 0 || scannerIsRefreshing || scanTimeouts > 0)
               PairingCleanup();
         } catch (Exception e) {
            LogError("SCVM.VD()E", e);
         }
      }

      public bool NovoTabVisibility {
         get { return novoTabVisibility; }
         private set { novoTabVisibility = value; }
      }

      public bool UsbTabVisibility {
         get { return usbTabVisibility; }
         private set { usbTabVisibility = value; }
      }

      public bool BtTabVisibility {
         get { return btTabVisibility; }
         private set { btTabVisibility = value; }
      }

      public ObservableCollection<PairViewModel> Devices => devices;

      public PairViewModel SelectedDevice {
         get => selectedDevice;
         set {
            try {
               // SetProperty returns false when the value is unchanged. The empty placeholder
               // entry can be selected but never navigates. PairingCleanup sets SelectedDevice
               // back to null, and that inner set fails the null test, so it does not recurse.
               if (SetProperty(ref selectedDevice, value) && value != null && !value.AnalyzerEmptyPlaceHolder) {
                  PairingCleanup();
                  // For the two BLE layers the session records the analyzer name before
                  // navigation. That call is not awaited.
                  if (_VComService.VCom != null && (_VComService.VCom.Layer == e_VComLayer.BleSPP || _VComService.VCom.Layer == e_VComLayer.GrpcOverBle)) {
                     _SessionService.UpdateConnectionLayer(nameof(ScanViewModel), value.AnalyzerName).ConfigureAwait(false);
                  }
                  NavigateTo(value);
               }
            } catch (Exception e) {
               LogError("SCVM.SD()E", e);
            }
         }
      }

      public bool ScannerIsRefreshing {
         get => false;
         set => RaisePropertyChanged(()=>ScannerIsRefreshing);
      }

      public int ConnectionLayerToTab {
         get => connectionLayerTabSync;
         set {
            try {
               // Only a real tab change rebuilds the layer and starts a scan on a new task, so
               // reselecting the same tab does nothing.
               if(connectionLayerTabSync != value){
                     connectionLayerTabSync = value;
                     viewLayerSync = GetLayerFromTab(value);
                  receiveQueueProcessor = new Task(ToggleConnectionLayer);
                  receiveQueueProcessor.ConfigureAwait(false);
                  receiveQueueProcessor.Start();
               }
            } catch (Exception e) {
               LogError("SVM.CLT()E", e);
            }
         }
      }

      public string Warning => LanguageManager.Instance[2900].ToUpperInvariant();

      public string NoDeviceFound => LanguageManager.Instance[3228];

      public string TroubleShooting => LanguageManager.Instance[3229];

      public List<MainMasterPageMenuItem> TroubleShootings {
         get {
            var ret = new List<MainMasterPageMenuItem>();
            var order = 0;
            var lines = LanguageManager.Instance[3230].Split('|');
            foreach (var line in lines) {
               // order++ yields the old value before the label is built. The first line therefore
               // gets id 0 and label "1. ", the second gets id 1 and "2. ".
               ret.Add(new MainMasterPageMenuItem(order++, order + ". ", line));
            }

            return ret;
         }
      }

      public Action ShowInfoPopup { get => showInfoPopup; set => showInfoPopup = value; }

      public IMvxCommand ScannerStartCommand => new MvxAsyncCommand(ScanInMainThreadAsync);

      private async Task<bool> AnalyzerService(e_VComLayer layer) {
         try {
            PairingCleanup();
            LogInfo("AS(" + layer);
            // A zero result from the factory means a VCom is available. Handlers are removed
            // before being added so repeated scans never attach them twice. The method returns
            // true even when the factory result is nonzero; only an exception gives false.
            if (await _VComService.AnalyzerServiceFactory(layer, _ProblemService, _SessionService as SessionService).ConfigureAwait(false) == 0) {
               _VComService.VCom.DeviceFound -= ManageDevice;
               _VComService.VCom.DeviceFound += ManageDevice;
               _VComService.VCom.StatusChanged -= ReactToVComStatus;
               _VComService.VCom.StatusChanged += ReactToVComStatus;
               LogInfo("AS()OOF(" + _VComService.VCom);
            }else{
               LogWarning("AS()NOOF");
            }
            return true;
         } catch (Exception we) {
            LogError("AS_E", we);
            return false;
         }
      }
      
      private void ManageDevice(string deviceScanInfo) {
         try {
            LogInfo("MD(" + deviceScanInfo + ")");
            // Deduplicates by comparing the raw scan string with each entry's AnalyzerName, so a
            // device reported again during the same scan is ignored.
            foreach (var existingDevice in Devices) {
               if(existingDevice.AnalyzerName == deviceScanInfo) {
                  return;
               }
            }

            var iDevice = Device.CreateFromScanInfo(deviceScanInfo);
            // Scan info that yields no icon is logged and not listed.
            if (iDevice.Icon == null) {
               LogError("MD_WI" + iDevice.ConnectionId);
               return;
            }

            var iPair = new PairViewModel(LoggerFactory, _UtilInfo, NavigationService, _Messenger, _Prefs, _Dialog, _VComService);
            iPair.Prepare(iDevice);
            // A real device replaces the "no device found" placeholder, so the list never shows
            // both.
            var placeHolderDevice = Devices.FirstOrDefault(d => d.AnalyzerEmptyPlaceHolder);
            if (placeHolderDevice != null)
               UISafe(() => { Devices.Remove(placeHolderDevice); });

            UISafe(() => { Devices.Add(iPair); });
            LogInfo("MD(+)C(" + Devices.Count + ")");
         } catch (Exception we) {
            LogError("MD()E", we);
         }
      }

      private void ReactToVComStatus(e_VComStatus vcomStatus) {
         LogInfo(string.Format("RTVS {0}:{1} Mailer:{4} 2OurLayer:{2} OurLayer:{3}", vcomStatus, scannerIsRefreshing, scanTimeouts, _VComService?.VCom?.Layer, _VComService.VCom?.Layer));
         switch (vcomStatus) {
            case e_VComStatus.Open:
               // Only the Open status while a BLE-layer scan was refreshing is handled. It marks
               // the end of a scan, which may need the popup and placeholder.
               if (scannerIsRefreshing && _VComService.VCom != null && (_VComService.VCom.Layer == e_VComLayer.BleSPP || _VComService.VCom.Layer == e_VComLayer.GrpcOverBle)) {
                  var retryLog = "RTVS() Devices->" + Devices.Count + " RTR.";
                  LogInfo(retryLog);
                  // Example: a third scan with nothing found has scanTimeouts 2, so the popup is
                  // shown and the counter goes back to 0.
                  if (scanTimeouts > 1 && Devices.Count <= 0) {
                     UISafe(() => { ShowInfoPopup?.Invoke(); });
                     scanTimeouts = 0;
                  }
                  if (Devices.Count == 0) {
                     var iLog = "RTVS() C:" + Devices.Count +
                        " Ref" + scannerIsRefreshing + 
                        " Stat" + vcomStatus;
                     LogInfo(iLog);
                     var placeHolderDevice = Device.CreateNewEmpty(LanguageManager.Instance[3228]);
                     var iPair = new PairViewModel(LoggerFactory, _UtilInfo, NavigationService, _Messenger, _Prefs, _Dialog, _VComService);
                     iPair.Prepare(placeHolderDevice);
                     UISafe(() => { Devices.Add(iPair); });
                  }
               }
               break;
         }

         // Runs for every status after the switch: only Scanning keeps the view busy, shows the
         // logo and hides the header icon.
         scannerIsRefreshing = vcomStatus == e_VComStatus.Scanning;
         Busy = scannerIsRefreshing;
         LogoVisible = scannerIsRefreshing;
         MultiPurposeHeaderIconVisible = !scannerIsRefreshing;
      }

      private async Task ScanInMainThreadAsync() {
         try {
            Busy = true;
            // AnalyzerService calls PairingCleanup, which zeroes scanTimeouts. The count is saved
            // first and restored plus one, so for example 1 becomes 2 instead of 1.
            var timeouts = scanTimeouts;
            await AnalyzerService(viewLayerSync).ConfigureAwait(false);
            LogInfo(string.Format("RTR 1st {0} {1}", timeouts, _VComService.VCom?.Layer));
            scanTimeouts = timeouts + 1;
            if (_VComService.VCom != null) {                     
               var scanResult = _VComService.VCom.ScanStart(20000);
               // A result of 0 or a Scanning status takes the logging branch and leaves Busy set.
               // Any other result clears Busy and is handled below.
               if(scanResult == 0 || _VComService.VCom.Status == e_VComStatus.Scanning)
                  LogWarning(string.Format("Scanner error:{0}. {1}", scanResult, _VComService.VCom.Status));
               else 
               { 
                  Busy = false;
                  if (_VComService.VCom.Status == e_VComStatus.PowerOff) {
                     // With the radio powered off, permissions are requested again, up to the
                     // shared limit of 6 checks. Any other status shows an alert with the scan
                     // result appended to the message.
                     if(scanTriesCounter < 6 && scanningTry != 0){
                        LogInfo("Scanning USBRetry");
                        var _UIDialogPermissionResult = await _Dialog.CheckPermissions(true, false, false).ConfigureAwait(false);
                        if (_UIDialogPermissionResult.Success) {
                           scanningTry = _UIDialogPermissionResult.Attempts;
                           LogInfo("Scanning USBRetryBool "+scanningTry);
                        }
                        scanTriesCounter++;
                     }
                  }else{
                     await PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[3194],LanguageManager.Instance[3137] + "." + scanResult, LanguageManager.Instance[180],false));
                  }
               }
            }
            else
               LogWarning("Scanner error: VCom == null");
         } catch (Exception e) {
            Busy = false;
            LogError("SCVM.CS" , e);
         }
      }

      private void PairingCleanup() {
        try {
            LogInfo("RCP()O");
            // State is reset before the UI work so handlers and getters see a stopped scan. List
            // and selection changes go through UISafe.
            scannerIsRefreshing = false;
            scanTimeouts = 0;
            UISafe(() => {
               Busy = false;
               SelectedDevice = null;
               Devices.Clear();
            });
            // Detaching both handlers before ScanStop means events from the stopping scan no
            // longer reach this view model.
            if (_VComService.VCom != null) {
               _VComService.VCom.StatusChanged -= ReactToVComStatus;
               _VComService.VCom.DeviceFound -= ManageDevice;
               _VComService.VCom.ScanStop();
            }
         } catch (Exception e) {
            LogError("SVM.CRP E", e);
         }
      }

      /// <summary>
      /// GrpcOverBle and any other unlisted layer fall into the default case and map to tab 2.
      /// </summary>
      private int GetTabFromLayer(e_VComLayer l) {
         switch (l) {
            case e_VComLayer.None:
            case e_VComLayer.BleTIO:
               return 0;
            case e_VComLayer.Usb:
               return 1;
            case e_VComLayer.BleSPP:
            default:
               return 2;
         }
      }

      private e_VComLayer GetLayerFromTab(int iTab) {
         switch (iTab) {
            case 0:
               return e_VComLayer.BleTIO;
            case 1:
               return e_VComLayer.Usb;
            case 2:
            default:
               return e_VComLayer.GrpcOverBle;
         }
      }

      /// <summary>
      /// caller is filled in with the calling member's name, so each log line starts with the
      /// method that wrote it.
      /// </summary>
      private void LogInfo(string message, [CallerMemberName] string caller = "SCANVM_I") {
         Logger.I(caller + ": " + message, "ScanVM");
      }

      private void LogWarning(string message, [CallerMemberName] string caller = "SCANVM_W") {
         Logger.W(caller + ": " + message, "ScanVM");
      }

      private void LogError(string message, Exception exception = null, [CallerMemberName] string caller = "SCANVM_E") {
         Logger.E(caller + ": " + message, exception, "ScanVM");
      }

      /// <summary>
      /// Stops the session before scanning again.
      /// </summary>
      private async void RestartScan() {
         _SessionService.Stop(nameof(ScanViewModel), true);
         await ScanInMainThreadAsync().ConfigureAwait(false);
      }

      private async void ToggleConnectionLayer() {
         await ScanInMainThreadAsync();
      }
   }
}
