/*
 * Sends the analyzer the configuration held in this service's fields, and loads the fuel that
 * configuration names, as J1 requests. Each method builds a payload from a J1 header plus a
 * serialized protobuf message and hands it to h.AddRequestAsync. A false result becomes an
 * exception, which the method's own catch passes to AS_E before it returns false. The payloads
 * come from _MeasuresListAvailable, _ReportsListAvailable and _configExt, which
 * ExternalConfigAsync fills, so that call has to come first. While those fields are still null,
 * ToByteArray throws and the method returns false.
 */
using AASW08_Lib.Core.Communication;
using AASW08_Lib.Core.Communication.J1;
using AASW08_Lib.Core.Data;
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Interfaces;
using Google.Protobuf;
using MITEVEX.J1Comm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace EVVARIO.Services
{
    public sealed partial class JBleAnalyzerService : JAnalyzerService
    {
        /// <summary>
        /// Sends the stored measures list and then the stored reports list as two separate
        /// requests. The result is true only when both are accepted; a failure on the first stops
        /// before the second is sent.
        /// </summary>
        private async Task<bool> RequestMeasuresAndReportsListAsync(CancellationToken cancellationToken)
        {
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(J1Constants.J1AnalyzerProperty.MeasuresListRequest2), _MeasuresListAvailable.ToByteArray()), protocol: CommunicationEnums.e_DeviceFamily.j1);
                if (!await this.h.AddRequestAsync(request, ct: cancellationToken).ConfigureAwait(false))
                    throw new Exception($"{nameof(request.Error)}{request.Error}; {nameof(request.Responses.Count)}; {request.Responses?.Count}");

                AS_I("A", "");
                // A fixed 200 ms pause separates the two requests, the same spacing
                // ExternalConfigAsync uses between its reads.
                await Task.Delay(200);
                
                request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(J1Constants.J1AnalyzerProperty.AverageBgRequest2), _ReportsListAvailable.ToByteArray()), protocol: CommunicationEnums.e_DeviceFamily.j1);
                if (!await this.h.AddRequestAsync(request, ct: cancellationToken).ConfigureAwait(false))
                    throw new Exception($"{nameof(request.Error)}{request.Error}; {nameof(request.Responses.Count)}; {request.Responses?.Count}");


                AS_I("AVB", "");
                return true;
            }
            catch (Exception ex)
            {
                AS_E("AVB", ex, "");
            }
            return false;
        }

        /// <summary>
        /// Sends the serialized _configExt and then, on Windows only, the current operator
        /// selection. Only a failure while sending _configExt makes this return false. The operator
        /// step has its own catch, so its failure goes to AS_E and the method still returns true.
        /// </summary>
        private async Task<bool> DownloadConfigExtAsync(CancellationToken cancellationToken)
        {
            try
            {
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(J1Constants.J1AnalyzerProperty.ExtendendConfigsRequest2), _configExt.ToByteArray()), protocol: CommunicationEnums.e_DeviceFamily.j1);
                if (!await this.h.AddRequestAsync(request, ct: cancellationToken).ConfigureAwait(false))
                    throw new Exception($"{nameof(request.Error)}{request.Error}; {nameof(request.Responses.Count)}; {request.Responses?.Count}");


                AS_I("BC", "BC");



                if (RuntimePlatform == e_RuntimePlatform.Windows)
                {
                    // OperatorGet may return null for the current index; in that case AS_W gets
                    // the index and the operator count, and no operator request is sent.
                    Operator op = OperatorGet(OperatorCurrentIndex);
                    if (op != null)
                    {
                        try
                        {
                            // The operator is marked OperatorSelected = true. The reply is parsed
                            // as a whole OperatorElementsState list, and only its first selected
                            // entry is passed to AS_D.
                            var opv = new mitevex.j1grpc.OperatorElementState
                            {
                                OperatorId = op.Id,
                                OperatorName = op.Name,
                                OperatorSelected = true
                            };
                            request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(J1Constants.J1AnalyzerProperty.OperatorChangeRequest2), opv.ToByteArray()), protocol: CommunicationEnums.e_DeviceFamily.j1);
                            if (!await this.h.AddRequestAsync(request, ct: cancellationToken).ConfigureAwait(false))
                                throw new Exception($"{nameof(request.Error)}{request.Error}; {nameof(request.Responses.Count)}; {request.Responses?.Count}");

                            var currOperator = mitevex.j1grpc.OperatorElementsState.Parser.ParseFrom(request.Responses.J1GetPayload());
                            AS_D($"{currOperator?.List?.FirstOrDefault(x => x.OperatorSelected)}", "BC");
                        }
                        catch (Exception ex)
                        {
                            AS_E($"{op.Id}; {op.Name}", ex, "BC");
                        }
                    }
                    else
                        AS_W($"{OperatorCurrentIndex}; {_operators?.List?.Count}", "BC");
                }                


                return true;
            }
            catch (Exception ex)
            {
                AS_E("BC", ex, "BC");
            }
            return false;
        }

        /// <summary>
        /// Replaces the contents of FuelsValid with the single fuel whose id is _configExt.Fuel.
        /// The list is cleared before the request is sent, so any later failure leaves it empty and
        /// returns false.
        /// </summary>
        private async Task<bool> DownloadFuelAsync(CancellationToken cancellationToken)
        {
            try
            {
                FuelsValid.Clear();
                AS_D($"{_configExt?.Fuel}", "C");
                // A null _configExt throws here even though the AS_D line above tolerates it with
                // ?.; the catch turns that into false.
                var request = Request.NewAsync(J1CommandsExtensions.J1BuildPayload(J1CommandsExtensions.J1BuildHeader(J1Constants.J1AnalyzerProperty.FuelRequest2), new mitevex.j1grpc.FuelQuery() { FuelId = _configExt.Fuel }.ToByteArray()), protocol: CommunicationEnums.e_DeviceFamily.j1);
                // Unlike the other downloads here, the request also counts as failed when
                // ResponsesCheck returns true for it.
                if (!await this.h.AddRequestAsync(request, ct: cancellationToken).ConfigureAwait(false) || ResponsesCheck(request))
                    throw new Exception($"{nameof(request.Error)}{request.Error}; {nameof(request.Responses.Count)}; {request.Responses?.Count}");

                var fuel = mitevex.j1grpc.Fuel.Parser.ParseFrom(request.Responses.J1GetPayload());
                AS_D($"{fuel?.Nome}; {fuel?.FuelId}", "C");

                var c = new MITEVEX.J1Comm.Data.J1Fuel(fuel);
                FuelsValid.Add(c);

                return fuel != null;
            }
            catch (Exception ex)
            {
                AS_E("C", ex, "C");
            }
            return false;
        }
    }
}
