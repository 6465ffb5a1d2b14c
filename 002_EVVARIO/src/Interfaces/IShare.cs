/*
 * Contract for asynchronously sharing a file identified by path and content type.
 */
using System.Threading.Tasks;

namespace EVVARIO.Interfaces {
  public interface IShare {
    Task Share(string filePath, string contentType);
  }
}
