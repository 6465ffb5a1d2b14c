/*
 * Describes a chart bullet by label, hex colour and unit, raising property-change notifications.
 */
using System.ComponentModel;

namespace EVVARIO.Models.Charts {

  public interface IBullet {
    string Description { get; }
    string ForeColorHex { get; }
    string MeasUnit { get; }

    event PropertyChangedEventHandler PropertyChanged;
  }
}
