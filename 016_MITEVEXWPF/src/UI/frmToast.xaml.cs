/*
 * Shows a short-lived notification window in the lower-left corner of the work area. DisplayError
 * and DisplayPrompt each build a toast with a 3000 ms lifespan and their own icons. Window_Loaded
 * positions the toast and starts a background delay, and when the delay ends the close is sent
 * back to the UI thread. Clicking the close image ends the toast earlier.
 */
using MITEVEX.Lang.Core;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace MITEVEX.WPF.UI
{
  public partial class frmToast : Window
  {
    /// <summary>
    /// Milliseconds the window stays open, read once by CloseAfterLifespan.
    /// </summary>
    int lifespan = 0;

    public frmToast(int lifeSpanMs)
    {
      InitializeComponent();

      this.lifespan = lifeSpanMs;
    }

    public static void DisplayError(string message)
    {
      frmToast toast = new frmToast(3000)
      {
        Icon = new BitmapImage(new Uri("pack://application:,,,/sw.icon/sw_32x32.bmp")),
        txtMessage =
        {
          Text = message
        },
        pctBigIcon =
        {
          Source = new BitmapImage(new Uri("pack://application:,,,/sw.icon/error_48.png")),
          Visibility = Visibility.Visible
        }
      };

      toast.Show();
    }

    public static void DisplayPrompt(string message)
    {
      frmToast toast = new frmToast(3000)
      {
        Icon = new BitmapImage(new Uri("pack://application:,,,/sw.icon/icon_tasks.bmp")),
        txtMessage =
        {
          Text = message
        },
        pctBigIcon =
        {
          Source = new BitmapImage(new Uri("pack://application:,,,/sw.icon/info_48.png")),
          Visibility = Visibility.Visible
        }
      };

      toast.Show();
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
          Rect workingArea = SystemParameters.WorkArea;
          Left = 10;
          // WorkArea excludes the taskbar, so the toast sits 10 pixels above it rather than behind
          // it.
          Top = workingArea.Bottom - Height - 10;

          // 任务线程
          Task.Run(CloseAfterLifespan);
        }
      
        catch {}
    }

    private void imgClose_MouseDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            this.Close();
        }
        catch {}
    }

    private async Task CloseAfterLifespan()
    {
      try
      {
          await Task.Delay(lifespan);
          // Task.Run runs this method off the UI thread, so Close must go through the window's
          // Dispatcher.
          Dispatcher.Invoke(closewindow);
      }

      catch {}
    }

    private void closewindow()
    {
      Close();
    }
  }
}
