/*
 * Desktop WPF implementation of the app's dialog and device interface. Most members are empty or
 * return fixed answers: permissions always succeed, the network always counts as connected and
 * LoginOrRegister returns false. The members that do work hide the master menu through an
 * MvvmCross presentation hint before navigating, open URLs through the shell, and show prompts and
 * toasts by running them on the WPF dispatcher thread.
 */
using AASW08_Lib.Core.Report;
using EVVARIO.Functions;
using EVVARIO.Interfaces;
using EVVARIO.Models;
using MvvmCross;
using MITEVEX.WPF.UI;
using EVVARIO.Services;
using MITEVEX.Utility.Core;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Windows;
using System.ComponentModel;

namespace SYBENO.Interfaces
{
    public class UIDialog : IUIDialog
    {
        public Task<UIDialogPermissionResult> CheckPermissions(Boolean showDialog, Boolean isCameraNeeded, Boolean isLocalStorageNeeded)
        {
            // Reports success with zero attempts whatever camera or storage access is requested,
            // without showing any dialog.
            return Task.FromResult(new UIDialogPermissionResult() { Attempts = 0, Success = true });
        }

        public Boolean LoginOrRegister()
        {
            return false;
        }

        public void HideMasterMenu(IMvxNavigationService navigation, string toggle = null)
        {
			// Any failure, such as no registered hint, is swallowed, so the menu stays as it was
			// and the callers still navigate.
			try
			{
                var hints = Mvx.IoCProvider.Resolve<MvxPresentationHint>();
                MvvmExtension.SetPresentationHints(hints, MvvmExtension.e_MvxAction.ToggleMasterMenu, 0, toggle);
                navigation.ChangePresentation(hints);
            }
            catch { }
        }

        public Task NavigateFromMaster<TViewModel>(IMvxNavigationService navigation) where TViewModel : IMvxViewModel
        {
            // false.ToString() passes the text False as the toggle value.
            HideMasterMenu(navigation, false.ToString());
            return navigation.Navigate<TViewModel>();
        }

        public Task NavigateFromMaster<TViewModel, TParameter>(TParameter par, IMvxNavigationService navigation) where TViewModel : IMvxViewModel<TParameter> where TParameter : class
        {
            HideMasterMenu(navigation, false.ToString());
            return navigation.Navigate<TViewModel, TParameter>(par);
        }

        public Task OpenBrowserAsync(String url)
        {
            try
            {
                // UseShellExecute lets the shell open the URL with its default handler. A
                // Win32Exception, raised when no handler is found, is logged apart from other
                // errors, and the returned task is always already completed.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
            }
            catch (Win32Exception exception)
            {
                Logger.E("An unknown error occurred (unable to locate the default browser)", exception, Constants.APP_LOG_TAG);
            }
            catch (Exception exception)
            {
                Logger.E("An unknown error occurred", exception, Constants.APP_LOG_TAG);
            }
            return Task.CompletedTask;
        }

        public Task<Boolean> PromptDisplayOnMainThread(AlertMessage message)
        {
            var message_ = message;
            var promptResult = (Boolean?)null;
            // Dispatcher.Invoke runs the prompt on the UI thread and waits for it, so the result
            // is known on return and the task is already completed; a null result becomes false.
            Application.Current.Dispatcher.Invoke(delegate {
                // Without Accept text, the Cancel text labels the only button and no second button
                // label is passed.
                if (String.IsNullOrWhiteSpace(message_.Accept))
                {
                    // ToString() passes this object's type name as the first argument.
                    promptResult = frmPrompt.DisplayPrompt(ToString(), message_.Title, message_.Message, message_.Cancel, true, null, message_.Error);
                }
                else
                {
                    promptResult = frmPrompt.DisplayPrompt(ToString(), message_.Title, message_.Message, message_.Accept, true, message_.Cancel, message_.Error);
                }
            });
            return Task.FromResult(promptResult.GetValueOrDefault());
        }

        public void PromptDisplayNonBlocking(AlertMessage message)
        {
            var message_ = message;
            // This differs from PromptDisplayOnMainThread only in passing false as the fifth
            // argument and ignoring the result; Invoke still waits until DisplayPrompt returns.
            Application.Current.Dispatcher.Invoke(delegate {
                if (String.IsNullOrWhiteSpace(message_.Accept))
                {
                    frmPrompt.DisplayPrompt(ToString(), message_.Title, message_.Message, message_.Cancel, false, null, message_.Error);
                }
                else
                {
                    frmPrompt.DisplayPrompt(ToString(), message_.Title, message_.Message, message_.Accept, false, message_.Cancel, message_.Error);
                }
            });
        }

        public void PromptToast(String message)
        {
            try
            {
                var message_ = message;
                // Errors, including a missing Application.Current, are swallowed, so showing a
                // toast never throws to the caller.
                Application.Current.Dispatcher.Invoke(delegate { frmToast.DisplayPrompt(message_); });
            }
            catch
            {
            }
        }

        public void OpenMemoryNumberPopup(String title, UInt32? memorySlotPreselected, Action<String> callback)
        {
        }

        public void ClosePopup()
        {
        }

        public Boolean CheckNetworkConnection()
        {
            return true;
        }

        public void Vibrate(TimeSpan timeSpan)
        {
        }

        public void QrScanStart()
        {            
        }

        public void QrScanStop()
        {
        }

        public void OpenSampleNotesPopup(String currentIndex, String currentValue, Action<String> callback)
        {
        }

        public Int32 GetGooglePlayServicesStatus()
        {
            // Returns the UndefinedOldOS member as its integer value.
            return (Int32)EnumGooglePlayServicesStatus.UndefinedOldOS;            
        }

        public void InitApiService()
        {
            ApiService.Manager.Init(ApiService.e_AppProjectId.SYBENO);            
        }

        public void TopPageHasNoHistorySet(Boolean hasNoHistory)
        {
        }
    }
}
