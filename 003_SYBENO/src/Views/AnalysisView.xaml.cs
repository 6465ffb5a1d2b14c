/*
 * Code-behind for a view that plots live measurements on a Windows Forms chart hosted in WPF, and
 * offers chart setup, image export, printing and CSV recording commands. Chart series, chosen
 * lines and measures are matched to one another by their Tag or Name strings. The first measure
 * added to ViewModel.Measures starts a one-second timer whose ticks run UpdateChart on the UI
 * dispatcher. UpdateChart either rebuilds every chosen series from ChartBuffer, when MyBufferLast
 * is null, or appends the newest ChartBufferLast point and trims old points. Collection handlers
 * are attached when the content loads, and the timer is torn down when it unloads.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Input;
using EVVARIO.Functions;
using EVVARIO.Models;
using EVVARIO.Models.Charts;
using EVVARIO.ViewModels;
using SYBENO.Charts;
using SYBENO.Charts.UI;
using SYBENO.Mvvm;
using AASW08_Lib.Core.Data.Models;

using MITEVEX.Lang;
using MITEVEX.Lang.Core;
using MITEVEX.Utility.Core;
using MITEVEX.WPF.UI;
using AASW08_Lib.Core.K2.Data.Analyzer;
using AASW08_Lib.Core.Data;

namespace SYBENO.Views {
  [MvxRegion("PageContent")]
  public partial class AnalysisView {
    /// <summary>
    /// The as cast yields null when DataContext is not an AnalysisViewModel; calls written with ?.
    /// tolerate that, and the rest throw into the surrounding catch.
    /// </summary>
    private AnalysisViewModel ViewModel {get{return DataContext as AnalysisViewModel;}}
    /// <summary>
    /// Stays null until the first measure arrives; null again after unload, so the next added
    /// measure creates a fresh timer.
    /// </summary>
    private Timer chartTimer;
    /// <summary>
    /// OLE Automation date used as the left edge of the X axis in real-time mode; null means no
    /// point has been seen since the last full rebuild.
    /// </summary>
    private double? chartMinX;
    /// <summary>
    /// Last buffer entry plotted incrementally; comparing its Date with the new entry stops the
    /// one-second tick from plotting the same sample twice.
    /// </summary>
    private ChartPoint lastChartPoint;

    public AnalysisView() {
      // The timer is created lazily in Measures_CollectionChanged, not here.
      InitializeComponent(); chartTimer=null;
    }


    #region Charts events
    private  void ContentLoaded(object sender,RoutedEventArgs e) {
      try {
        // Passing true with no series config resets the whole chart to ViewModel.ChartConfig,
        // using the fonts of the hidden lblStyle label.
        ChartUtils.ChartReset(DialogChart,ViewModel.ChartConfig,true,0D,0D,null,lblStyle.FontFamily,lblStyle.FontWeight,lblStyle.FontSize);
        // Detaching before attaching keeps a repeated Loaded event from adding a second handler,
        // which would run each update twice.
        ViewModel.Measures.CollectionChanged -= Measures_CollectionChanged;
        ViewModel.Measures.CollectionChanged += Measures_CollectionChanged;
        ViewModel.ChartLinesChoosen.CollectionChanged -= ChartLinesChoosen_CollectionChanged;
        ViewModel.ChartLinesChoosen.CollectionChanged += ChartLinesChoosen_CollectionChanged;
      }
      catch(Exception ex) { Log("#Eh0037",ex); }
    }

    private void ContentUnloaded(object sender,RoutedEventArgs e) {
      try {
        // Stopping, unhooking and disposing, then clearing the field, lets a later Measures Add
        // create and start a new timer.
        if(chartTimer!=null) {
          chartTimer.Stop();
          chartTimer.Elapsed-=Timer_Elapsed;
          chartTimer.Dispose();
          chartTimer=null;
          Logger.W("ChartTimer stopped","technical");
        }
      }
      catch(Exception ex) { Log("#Eh0039",ex); }
    }

    /// <summary>
    /// When null, the next UpdateChart in real-time mode clears and replots all chosen series from
    /// ChartBuffer; otherwise it only appends the latest point.
    /// </summary>
    private ChartPoint MyBufferLast = null;
    private void ChartLinesChoosen_CollectionChanged(object sender,NotifyCollectionChangedEventArgs e) {
      try {
        if(e.Action==NotifyCollectionChangedAction.Remove) {
          foreach(var cs in e.OldItems) {
            // Series are named after the config Tag, so a removed config removes the chart series
            // with the same name.
            var s=DialogChart.Series.FindByName((cs as ChartSeriesConfig).Tag);
            if(s!=null)
              DialogChart.Series.Remove(s);
          }
        }

        // Reset for every kind of change, not only Remove, so the next tick rebuilds the chart to
        // match the new set of lines.
        MyBufferLast=null;
      }
      catch(Exception ex) { Log("#Eh0038",ex); }
    }

    private void Measures_CollectionChanged(object sender,NotifyCollectionChangedEventArgs e) {
      try {
        if(e.Action==NotifyCollectionChangedAction.Add) {
          // Only the first new item of an Add is looked at; other actions and items that are not
          // PrintMeasure are ignored.
          var m=e.NewItems[0] as PrintMeasure;
          if(m!=null) {
            // Runs on the UI thread because the chart and the chosen-lines collection belong to
            // it; Invoke blocks the caller until done.
            Application.Current.Dispatcher.Invoke(delegate {
              // A measure gets a chart series only if a chosen line has a Tag equal to its Name.
              var cs=ViewModel.ChartLinesChoosen.Where(l => l.Tag==m.Name).FirstOrDefault();
              if(cs!=null)
                SetChartSeriesConfig(m,cs);
              // The timer is created once, at the first measure, and then fires every 1000 ms
              // until the content unloads.
              if(chartTimer==null) {
                chartTimer=new Timer(1000D);
                chartTimer.AutoReset=true;
                chartTimer.Elapsed-=Timer_Elapsed;
                chartTimer.Elapsed+=Timer_Elapsed;
                chartTimer.Start();
                Logger.I("ChartTimer started","technical");
              }
            });
          }
        }
      }
      catch(Exception ex) { Log("#Eh0005",ex); }
    }

    private void Timer_Elapsed(object sender,ElapsedEventArgs e) {
      try {
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so the chart update is
        // marshalled onto the dispatcher.
        Application.Current.Dispatcher.Invoke(new Action(UpdateChart));
      }
      catch(Exception ex) { Log("#Eh0036",ex); }
    }

    private void CmdChartAddLine_Click(object sender,RoutedEventArgs e) {
      try {
        if(ViewModel.ChartLinesAll!=null) {
          if(ViewModel.ChartLinesChoosen!=null) {
            // Candidates are every line in ChartLinesAll whose Tag is not yet chosen; with All
            // {A,B,C} and Chosen {B}, the dialog offers A and C.
            var candidates=new ObservableCollection<IBullet>();
            foreach(var a in ViewModel.ChartLinesAll) {
              if(ViewModel.ChartLinesChoosen.Count(l => l.Tag==a.Tag)==0) {
                candidates.Add(a);
              }
            }
            var candidatesForm=new frmChartSeriesAdder(candidates,false);
            // ShowDialog returns bool?; the cast throws if it is null, which the catch absorbs.
            if((bool)candidatesForm.ShowDialog()) {
              foreach(ChartSeriesConfig cc in candidatesForm.AddedBullets) {
                // Lines picked without a matching measure Name are dropped silently.
                var m=ViewModel.Measures.Where(mi => mi.Name==cc.Tag).FirstOrDefault();
                if(m!=null) {
                  // The series is built and its automatic color stored before the command adds the
                  // config, so ForeColorAuto has a value by the time UpdateChart reads it.
                  SetChartSeriesConfig(m,cc);
                  ViewModel.AddChartSeriesConfigCommand.Execute(cc);
                }
              }
            }
          }
        }
      }
      catch(Exception ex) { Log("#Eh0009",ex); }
    }

    private void SetChartSeriesConfig(PrintMeasure m,ChartSeriesConfig cs) {
      try {
        Logger.I("Chart series config "+m?.ToString(),"technical");
        // The full reset flag is true only when the chart has no series yet, so adding a later
        // line keeps the existing ones.
        var s=ChartUtils.ChartReset(DialogChart,ViewModel.ChartConfig,DialogChart.Series.Count==0,0D,0D,cs,lblStyle.FontFamily,lblStyle.FontWeight,lblStyle.FontSize);
        // Applying the palette gives the new series a concrete color, which is then copied back as
        // the line's automatic color.
        DialogChart.ApplyPaletteColors();
        cs.ForeColorAuto=s.Color;
      }
      catch(Exception ex) { Log("#Eh0010",ex); }
    }

    private void CmdChartConfig_Click(object sender,RoutedEventArgs e) {
      try {
        // The live axis values, which may differ from the stored config after zooming or
        // auto-scaling, are copied into the config so the dialog opens on what is shown; NaN means
        // the axis has no value set, and the stored one is kept.
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY.Interval)==false)
          ViewModel.ChartConfig.YAxisConfig.Interval=(decimal)DialogChart.ChartAreas[0].AxisY.Interval;
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY.Minimum)==false)
          ViewModel.ChartConfig.YAxisConfig.Minimum=(decimal)DialogChart.ChartAreas[0].AxisY.Minimum;
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY.Maximum)==false)
          ViewModel.ChartConfig.YAxisConfig.Maximum=(decimal)DialogChart.ChartAreas[0].AxisY.Maximum;
        ViewModel.ChartConfig.YAxisConfig.MinorGridEnabled=DialogChart.ChartAreas[0].AxisY.MinorGrid.Enabled;
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY.MinorGrid.Interval)==false)
          ViewModel.ChartConfig.YAxisConfig.MinorGridInterval=(decimal)DialogChart.ChartAreas[0].AxisY.MinorGrid.Interval;

        // Same copy for the secondary Y axis.
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY2.Interval)==false)
          ViewModel.ChartConfig.YAxisConfig2.Interval=(decimal)DialogChart.ChartAreas[0].AxisY2.Interval;
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY2.Minimum)==false)
          ViewModel.ChartConfig.YAxisConfig2.Minimum=(decimal)DialogChart.ChartAreas[0].AxisY2.Minimum;
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY2.Maximum)==false)
          ViewModel.ChartConfig.YAxisConfig2.Maximum=(decimal)DialogChart.ChartAreas[0].AxisY2.Maximum;
        ViewModel.ChartConfig.YAxisConfig2.MinorGridEnabled=DialogChart.ChartAreas[0].AxisY2.MinorGrid.Enabled;
        if(Double.IsNaN(DialogChart.ChartAreas[0].AxisY2.MinorGrid.Interval)==false)
          ViewModel.ChartConfig.YAxisConfig2.MinorGridInterval=(decimal)DialogChart.ChartAreas[0].AxisY2.MinorGrid.Interval;

        var dlg=new frmChartConfig(ViewModel.ChartConfig,ViewModel.ChartRealTimeFrameMinutes);
        if(dlg.ShowDialog()==true) {
          // The edited config is applied to the chart first, then persisted through
          // SaveChartConfig; the real-time frame length is stored afterwards.
          ChartUtils.ChartConfigApply(DialogChart,dlg.Config,lblStyle.FontFamily,lblStyle.FontWeight,lblStyle.FontSize);
          if(ViewModel!=null) {
            ViewModel.SaveChartConfig.Execute(null);
          }
          ViewModel.ChartRealTimeFrameMinutes=dlg.RealTimeFrameMinutes;
        }
      }
      catch(Exception ex) { Log("#Eh0011",ex); }
    }

    private void ChartLine_MouseDown(object sender,MouseButtonEventArgs e) {
      try {
        var vb=sender as FrameworkElement;
        if(vb!=null) {
          // Each legend line element carries its ChartSeriesConfig in Tag; other senders are
          // ignored.
          var cs=vb.Tag as ChartSeriesConfig;
          if(cs!=null) {

            var dlg=new frmChartSeriesConfig(cs);
            if(dlg.ShowDialog()==true) {
              // After the dialog is accepted, only that series' visual settings are reloaded
              // before the configs are saved.
              ChartUtils.ReloadSerieVisualsConfig(DialogChart,cs);
              ViewModel?.SaveChartSeriesConfigCommand.Execute();
            }
          }
        }
      }
      catch(Exception ex) { Log("#Eh0013",ex); }
    }

    /// <summary>
    /// A Windows Forms mouse event from the hosted chart; a right click opens the WPF host's
    /// context menu by hand.
    /// </summary>
    private void ChartLine_MouseClick(object sender,System.Windows.Forms.MouseEventArgs e) {
      try {
        if(e.Button==System.Windows.Forms.MouseButtons.Right) {
          host.ContextMenu.IsOpen=true;
        }
      }
      catch(Exception ex) { Log("#Eh0040",ex); }
    }

    private void cmdSaveGraph_Click(object sender,RoutedEventArgs e) {
      try {
        var diag=new Microsoft.Win32.SaveFileDialog();
        diag.FileName=Utility.SafeFileName(ViewModel.NavBarText);
        diag.DefaultExt=".png";
        diag.Filter=Constants.DialogImagesFilter;
        bool? result=diag.ShowDialog();
        if(result==true) {
          //get the file format
          var imgFormat=ImageFormat.Png;
          // Format follows the chosen extension, case-insensitive: "Chart.JPG" gives ".jpg" and
          // JPEG, while any extension not listed keeps PNG.
          var sfileExt=Path.GetExtension(diag.FileName).ToLowerInvariant();
          if(sfileExt==".jpg") imgFormat=ImageFormat.Jpeg;
          else if(sfileExt==".bmp") imgFormat=ImageFormat.Bmp;
          else if(sfileExt==".gif") imgFormat=ImageFormat.Gif;
          DialogChart.SaveImage(diag.FileName,imgFormat);
        }
      }
      catch(Exception ex) {
        // Failures are shown to the user with the exception text and also logged.
        ViewModel?.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],ex.Message,LanguageManager.Instance[180]));
        Log("#Eh0014",ex);
      }
    }

    private void cmdCopyGraph_Click(object sender,RoutedEventArgs e) {
      try {
        var ms=new MemoryStream();
        // The chart is rendered as PNG into memory and turned into a bitmap for the clipboard.
        DialogChart.SaveImage(ms,System.Drawing.Imaging.ImageFormat.Png);
        System.Windows.Clipboard.SetDataObject(new System.Drawing.Bitmap(ms));
      }
      catch(Exception ex) {
        ViewModel?.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],ex.Message,LanguageManager.Instance[180]));
        Log("#Eh0041",ex);
      }
    }

    private void cmdPrintPreview_Click(object sender,RoutedEventArgs e) {
      try {
        // The page setup dialog runs before both preview and print.
        DialogChart.Printing.PageSetup();
        DialogChart.Printing.PrintPreview();
      }
      catch(Exception ex) {
        ViewModel?.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],ex.Message,LanguageManager.Instance[180]));
        Log("#Eh0035",ex);
      }
    }

    private void cmdPrint_Click(object sender,RoutedEventArgs e) {
      try {
        DialogChart.Printing.PageSetup();
        // True asks the chart to show the print dialog before printing.
        DialogChart.Printing.Print(true);
      }
      catch(Exception ex) {
        ViewModel?.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],ex.Message,LanguageManager.Instance[180]));
        Log("#Eh0034",ex);
      }
    }

    private void cmdSaveCsv_Click(object sender,RoutedEventArgs e) {
      try {
        string csvPath=null;
        string notes=null;
        // A path and notes are asked for only on a PC while CSV recording is off; in any other
        // case the command runs with a null path and null notes.
        if((ViewModel?.IsPc??false) && ViewModel.CsvOn==false) {
          #region AsqNotes
          if(ViewModel?.H2Periodic??false) {
            var m=ViewModel.H2PeriodicCalc;
            // Notes restart from an empty string and get one name=value line per setting of the
            // periodic calculation, which the settings prompt can then offer.
            frmCsvSettings.LastNotes="";
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1657]+"="+m.AutoZeroMinutes.ToString()+LanguageManager.Instance[466]+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[3279]+"="+K2DataStructs.InputModesLangs().Find(t=>t.Enum==m.InputMode)?.Trans+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[3271]+"="+m.FrequencySec.ToString()+LanguageManager.Instance[465]+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1656]+LanguageManager.Instance[1307]+"="+m.L1TestLengthMinutes.ToString()+LanguageManager.Instance[466]+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1659]+LanguageManager.Instance[1658]+"="+(m.L1L2Clean? LanguageManager.Instance[455]: LanguageManager.Instance[454])+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1658]+LanguageManager.Instance[1307]+"="+m.L2TestLengthMinutes.ToString()+LanguageManager.Instance[466]+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1658]+"="+m.CleanMinutes.ToString()+LanguageManager.Instance[466]+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[203]+"="+m.PauseMinutes.ToString()+LanguageManager.Instance[466]+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1654]+"="+m.Cycles.ToString()+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[1659]+"="+m.StartDate.ToString()+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[793]+"="+m.CSVSamplesPerFile.ToString()+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[787]+"="+m.CSVSeparator+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[3274]+"="+m.DutyCycleStats+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[3272]+"="+m.CyclesTotalDuration+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[503]+"="+m.CSVSamplesGeneratedStatistic.ToString()+Environment.NewLine;
            frmCsvSettings.LastNotes=frmCsvSettings.LastNotes+LanguageManager.Instance[3285]+"="+m.CSVFilesGeneratedStatistic.ToString()+Environment.NewLine;
          }
          #endregion
          var sfd=new Microsoft.Win32.SaveFileDialog();
          // Default file name is the view title plus a yyyyMMdd_HHmmss timestamp, made safe for
          // the file system.
          var name=Utility.SafeFileName(ViewModel.NavBarText+"_"+DateTime.Now.ToString("yyyyMMdd_HHmmss"));
          sfd.FileName=name;
          sfd.DefaultExt=".csv";
          sfd.Filter=Constants.DIALOG_FILTER_CSV_FILES;
          bool? result=sfd.ShowDialog();
          // Cancelling the save dialog or the settings prompt returns without starting the
          // analysis.
          if(result!=true) return;
          csvPath=sfd.FileName;
          // The prompt may replace the chosen path and supplies the notes written with the CSV.
          if(!frmCsvSettings.DisplayPrompt(name,csvPath,out csvPath,out notes)) return;
        }
        // One command both starts and pauses; the settings object carries whatever path and notes
        // were gathered.
        ViewModel?.StartPauseAnalysisCommand.Execute(new CSVClientSettings() { CompletePath=csvPath,Notes=notes });
      }
      catch(Exception ex) {
        ViewModel?.PromptDisplayOnMainThread(new AlertMessage(LanguageManager.Instance[702],ex.Message,LanguageManager.Instance[180]));
        Log("#Eh0019",ex);
      }
    }

    #endregion

    #region Chart business methods
    private void UpdateChart() {
      try {
        // Leaving real-time mode clears the marker, so turning it back on triggers a full rebuild.
        if(!ViewModel.ChartsRealTimeEnabled)
          MyBufferLast=null;

        if(ViewModel.ChartsRealTimeEnabled && MyBufferLast==null) {
          MyBufferLast=ViewModel.ChartBufferLast;
          chartMinX=null;
          // Full rebuild: each chosen series is cleared and refilled from the whole buffer, and
          // chartMinX becomes the earliest buffer date.
          foreach(var cs in ViewModel.ChartLinesChoosen) {
            try {
              var s=DialogChart.Series.FindByName(cs.Tag);
              if(s!=null) {
                s.Points.Clear();
                foreach(var p in ViewModel.ChartBuffer) {
                  var m=p.Measures?[cs.Tag];
                  // The minimum counts every buffer entry, even those whose value later fails to
                  // parse.
                  if(!chartMinX.HasValue || p.Date.ToOADate()<chartMinX.Value)
                    chartMinX=p.Date.ToOADate();
                  decimal val;
                  int err;
                  // Values are parsed with the current UI culture; entries that fail to parse add
                  // no point and leave the line's shown value unchanged.
                  if(m!=null && NumUtils.ToDecimal(m.Value,LanguageManager.Instance.Culture.Name,out val,out err)) {
                    s.Points.AddXY(p.Date,val);
                    cs.Value=m.Value;
                    cs.Alarmed=m.Alarmed;
                    // A user-chosen color wins over the automatic one.
                    s.Color=cs.ForeColorUser.HasValue? cs.ForeColorUser.Value: cs.ForeColorAuto.Value;
                  }
                }
              }
            }
            catch(Exception ex) { Log("#Eh0042",ex); }
          }
        }
        else {
          if(ViewModel.ChartsRealTimeEnabled)
            MyBufferLast=ViewModel.ChartBufferLast;
          var last=ViewModel.ChartBufferLast;
          // Incremental path: acts only when the newest entry has measures and a Date different
          // from the one last plotted.
          if(last?.Measures!=null && lastChartPoint?.Date!=last.Date) {
            lastChartPoint=last;
            // Left edge of the time window: with a 10-minute frame and a newest point at 12:30,
            // points before 12:20 are dropped.
            var minX=last.Date.AddMinutes(-ViewModel.ChartRealTimeFrameMinutes).ToOADate();
            if(!chartMinX.HasValue || last.Date.ToOADate()<chartMinX.Value)
              chartMinX=last.Date.ToOADate();
            foreach(var cs in ViewModel.ChartLinesChoosen) {
              try {
                if(last.Measures.ContainsKey(cs.Tag)) {
                  var m=last.Measures[cs.Tag];
                  if(m!=null) {
                    if(ViewModel.ChartsRealTimeEnabled) {
                      var s=DialogChart.Series.FindByName(m.Name);
                      decimal val;
                      int err;
                      if(s!=null && NumUtils.ToDecimal(m.Value,LanguageManager.Instance.Culture.Name,out val,out err)) {
                        s.Points.AddXY(last.Date,val);
                        // Trims from the front while the oldest point is older than the window;
                        // chartMinX ends at the X of the last point removed.
                        while(s.Points[0].XValue<minX) {
                          chartMinX=s.Points[0].XValue;
                          s.Points.RemoveAt(0);
                        }
                      }
                    }
                    // Value and alarm state of a line follow the newest sample even when real-time
                    // plotting is off.
                    cs.Value=m.Value;
                    cs.Alarmed=m.Alarmed;
                  }
                }
              }
              catch(Exception ex) { Log("#Eh0042",ex); }
            }
          }
        }

        // The X axis spans from chartMinX to 15 seconds past now, which leaves room to the right
        // of the newest point.
        if(ViewModel.ChartsRealTimeEnabled && chartMinX.HasValue) {
          DialogChart.ChartAreas[0].AxisX.Minimum=chartMinX.Value;
          DialogChart.ChartAreas[0].AxisX.Maximum=DateTime.Now.AddSeconds(15D).ToOADate();
        }
      }
      catch(Exception ex) { Log("#Eh0043",ex); }
    }

    /// <summary>
    /// CallerMemberName puts the calling method in front of the code, so a failure in ContentLoaded
    /// is passed on as "ContentLoaded-Log:#Eh0037" together with the exception.
    /// </summary>
    private void Log(string msg,Exception ex=null,[CallerMemberName] string callerName="ANA_E") {
      Logger.E(callerName+"-Log:"+msg,ex);
    }

    /// <summary>
    /// Same caller prefix, passed to Logger.I with the "technical" category.
    /// </summary>
    private void LogI(string msg,[CallerMemberName] string callerName="ANA_I") {
      Logger.I(callerName+"-LogInfo"+msg,"technical");
    }

    private void CmdChartZoomIn_Click(object sender,RoutedEventArgs e) {
      try { ChartUtils.ZoomPlus(DialogChart); } catch(Exception ex) { Log("#Eh0021",ex); }
    }

    private void CmdChartZoomActual_Click(object sender,RoutedEventArgs e) {
      try { ChartUtils.ZoomReset(DialogChart); } catch(Exception ex) { Log("#Eh0020",ex); }
    }

    private void CmdChartZoomOut_Click(object sender,RoutedEventArgs e) {
      try { ChartUtils.ZoomMinus(DialogChart); } catch(Exception ex) { Log("#Eh0022",ex); }
    }

    private void CmdChartResizeV_Click(object sender,RoutedEventArgs e) {
      // The two flags choose which axes the zoom constraint is reset on, here Y only; the returned
      // cursor replaces the view's cursor.
      try { Cursor = ChartUtils.ResetXYZoomConstraints(DialogChart,false,true,Cursor); } catch(Exception ex) { Log("#Eh0024",ex); }
    }

    private void CmdChartResizeH_Click(object sender,RoutedEventArgs e) {
      // Same reset for the X axis only.
      try { Cursor = ChartUtils.ResetXYZoomConstraints(DialogChart,true,false,Cursor); } catch(Exception ex) { Log("#Eh0023",ex); }
    }

    private void DialogChart_SelectionRangeChanged(object sender,CursorEventArgs e) {
      // A finished selection resets the constraints on both axes.
      try { Cursor = ChartUtils.ResetXYZoomConstraints(DialogChart,true,true,Cursor); } catch(Exception ex) { Log("#Eh0025",ex); }
    }
    #endregion
  }
}
