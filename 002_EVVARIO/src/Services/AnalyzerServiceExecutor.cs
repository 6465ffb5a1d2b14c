/*
 * Runs the supplied async operation after calling the service's WaitStage, then puts back the
 * stage value WaitStage returned; errors are logged and either rethrown or swallowed so the caller
 * gets default.
 */
using System;
using System.Threading.Tasks;
using MITEVEX.Utility.Core;

namespace EVVARIO.Services
{
  public class AnalyzerServiceExecutor<T>
  {
    public static async Task<T> ANATEMPLATE(Func<Task<T>> executor,AnalyzerService service,bool throwException=false)
    {
      Exception exception = null;
      e_AnaServiceStage? reset = null;
      try
      {
        reset = await service.WaitStage(e_AnaServiceStage.Connected, e_AnaServiceStage.Writing, 5000).ConfigureAwait(false);
        return await executor().ConfigureAwait(false);
      }
      catch(Exception ex)
      {
        exception = ex;
        Logger.E("", ex, "");
      }
      finally
      {
        // If WaitStage throws or returns null, reset stays null and Stage is not changed.
        if (reset != null)service.Stage = (e_AnaServiceStage)reset;
      }
      if (exception != null && throwException) throw exception;
      // Reached only when something failed and throwException is false.
      return default(T);
    }
  }
}
