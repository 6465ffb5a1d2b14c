/*
 * Keeps at most one transport and one analyzer service built on it, and rebuilds both when a
 * different layer is requested. AnalyzerServiceFactory compares the held transport's layer with
 * the requested one, tears the old pair down through AnalyzerServiceStop and DisposeDelegate, then
 * builds a new transport and picks an analyzer class by layer. The J1 gRPC helpers call static
 * VComGrpc methods and never touch the held transport.
 */
using AASW08_Lib.Core.Data.Analyzer;
using EVVARIO.Functions;
using static EVVARIO.Functions.Prefs;
using EVVARIO.Interfaces;
using EVVARIO.Services;
using SYBENO.Interfaces;
using MvvmCross;
using MITEVEX.Utility.Core;
using MITEVEX.VCom;
using System;
using System.Threading.Tasks;
using Sw.VComGrpc;

namespace SYBENO.Services
{
    public class VComService : IVComService
    {
        private IVCom vcom = null;
        private AnalyzerService analyzerSvc = null;
        /// <summary>
        /// Resolved from the MvvmCross container on every access, not cached.
        /// </summary>
        IPrefService prefSvc { get => Mvx.IoCProvider.Resolve<IPrefService>(); }

        /// <summary>
        /// When unpair is true, the stored scan name and dealer setting are cleared first; Family
        /// is read before analyzerSvc is nulled and falls back to the enum default when no service
        /// exists.
        /// </summary>
        public void DisposeDelegate(bool unpair = false)
        {
            try
            {
                if (unpair)
                {
                    prefSvc.Set<PAIRED_DEVICE_SCAN_NAME>("");
                    PrefProvider.Instance.DealerLastSet(analyzerSvc?.Family ?? default(e_AnalyzerType), null);
                }

                // The analyzer is disposed before the transport it was built on.
                analyzerSvc?.Dispose();
                analyzerSvc = null;

                vcom?.DisposeDelegate();
                vcom = null;
            }
            catch (Exception ex)
            {
                Logger.E(nameof(DisposeDelegate), ex, nameof(VComService));
            }
        }


        /// <summary>
        /// Returns 0 on success, including when the held pair already matches the layer, and 2 on
        /// any exception, which is logged rather than rethrown. For example, a held eVC_Grpc pair
        /// with a requested eVC_Serial layer forces a rebuild.
        /// </summary>
        public async Task<int> AnalyzerServiceFactory(e_VComLayer layer, IVComFactory vcomFactory, SessionService sessionService)
        {
            try
            {
                if (vcom == null || analyzerSvc == null || vcom.Layer != layer)
                {
                    Logger.I($"{nameof(AnalyzerServiceFactory)} EXIST={vcom?.Layer} != NEW={layer}", nameof(VComService));
                    // Pauses 500 ms after stopping, then disposes the old pair.
                    await AnalyzerServiceStop(500, dispose: true);

                    // A null transport becomes an exception, so the method returns 2.
                    vcom = vcomFactory.BuildVCom(layer)
                        ?? throw new Exception(nameof(AnalyzerServiceFactory) + layer.ToString());

                    switch (layer)
                    {
                        case e_VComLayer.eVC_Serial:
                        case e_VComLayer.eVC_B120_Serial:
                        case e_VComLayer.eVC_Over_Ble:
                            analyzerSvc = new KAnalyzerService(sessionService, vcom);
                            break;

                        case e_VComLayer.eVC_Grpc:
                            // The as cast passes null to the constructor if the built transport is
                            // not a VComGrpc.
                            analyzerSvc = new JGrpcAnalyzerService(sessionService, (vcom as VComGrpc));
                            break;

                        case e_VComLayer.eVC_J1BLE_Impl:
                            analyzerSvc = new JBleAnalyzerService(sessionService, vcom);
                            break;

                        // Here vcom is already assigned but analyzerSvc is null, so the next call
                        // rebuilds again.
                        default:
                            throw new Exception($"{layer} is not managed by AASW");
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Logger.E("EXCEPTION!", ex, nameof(VComService));
                return 2;
            }
        }

        /// <summary>
        /// The delay runs only when a service was stopped; disposal runs whenever dispose is true,
        /// and unpair only matters with dispose.
        /// </summary>
        public async Task AnalyzerServiceStop(int awaitAfterStopTimeMs = 0, bool dispose = false, bool unpair = false)
        {
            try
            {
                if (analyzerSvc != null)
                {
                    analyzerSvc.Stop($"from {nameof(AnalyzerServiceStop)}");
                    if (awaitAfterStopTimeMs > 0)
                        await Task.Delay(awaitAfterStopTimeMs);
                }
                if (dispose) { DisposeDelegate(unpair); }
            }
            catch (Exception ex)
            {
                Logger.E("EXCEPTION!", ex, nameof(AnalyzerServiceStop));
            }
        }



        #region IVComService

        public IVCom VCom { get => vcom; }
        public AnalyzerService AnalyzerService { get => analyzerSvc; }

        #endregion



        #region grpc_AnalyzerJ1


        public string GetJ1AnalyzerIPFirstOrDefault()
        {
            return VComGrpc.GetRNDISIPFirstOrDefault();
        }

        public Task<bool> J1AnalyzerIsConnectedViaGrpc(string ipJ1)
        {
            return VComGrpc.GrpcPingTest(ipJ1);
        }

        public Task<bool> J1AnalyzerSoftwareUpdate(string ipJ1)
        {
            return VComGrpc.RunSoftwareUpdate(ipJ1, new mitevex.j1grpc.RebootRequest
            {
                Update = true,
                Timeout = 2,
            });
        }

        #endregion
    }
}
