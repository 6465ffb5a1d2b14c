/*
 * The shared code reaches permissions, alerts, toasts, popups, navigation from the master menu, QR
 * scanning and network or device facts through this interface, and it names no platform type of
 * its own.
 */
using System;
using System.Threading.Tasks;
using EVVARIO.Models;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;

namespace EVVARIO.Interfaces {
  /// <summary>
  /// Dialogs, popups and platform actions that the shared code asks the platform for.
  /// </summary>
  public interface IUIDialog {
    Task<UIDialogPermissionResult> CheckPermissions(bool showDialog, bool isCameraNeeded, bool isLocalStorageNeeded);

    bool LoginOrRegister();

    /// <summary>
    /// toggle: null toggles the master menu, "True"/"False" shows or hides it.
    /// </summary>
    void HideMasterMenu(IMvxNavigationService navigation, string toggle = null);

    Task NavigateFromMaster<TViewModel>(IMvxNavigationService navigation) where TViewModel : IMvxViewModel;

    Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class;

    Task OpenBrowserAsync(string url);

    /// <summary>
    /// The awaitable prompt yields a bool, while PromptDisplayNonBlocking takes the same
    /// AlertMessage and gives no result to wait for.
    /// </summary>
    Task<bool> PromptDisplayOnMainThread(AlertMessage message);

    void PromptDisplayNonBlocking(AlertMessage message);

    void PromptToast(string message);

    /// <summary>
    /// Popups hand the value that was entered to their callback as a string; memorySlotPreselected
    /// may be null.
    /// </summary>
    void OpenMemoryNumberPopup(string title, uint? memorySlotPreselected, Action<string> callback);

    void ClosePopup();

    bool CheckNetworkConnection();

    void Vibrate(TimeSpan timeSpan);

    void QrScanStart();

    void QrScanStop();

    void OpenSampleNotesPopup(string currentIndex, string currentValue, Action<string> callback);

    int GetGooglePlayServicesStatus();

    void InitApiService();

    void TopPageHasNoHistorySet(bool hasNoHistory);
  }
}
