/*
 * Fetches the fuel list and address details from the connected device, and uploads or updates
 * analyses, each through request/response exchanges. Every method builds a header from a
 * Request.Tag value, appends a protobuf body where the command needs one, queues it through
 * h.AddRequestAsync and parses the reply from request.Responses.J1GetPayload(). A failed exchange
 * is thrown inside the try and caught at the bottom, so callers get false or null instead of an
 * exception. PatchFuels refills the shared FuelsValid list, PatchInfo hands its result to
 * InfoserviceGet, and the analysis methods return the Analysis parsed from the device's reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AASW08_Lib.Core;
using AASW08_Lib.Core.Communication;
using Google.Protobuf;
using MvvmCross.Base;
using MvvmCross.Plugin.Messenger;
using MITEVEX.Lang;
using MITEVEX.J1Comm;
using Grpc.Core;
using AASW08_Lib.Core.Communication.J1;
using mitevex.j1grpc;
using Google.Protobuf.WellKnownTypes;
using AASW08_Lib.Core.Data.Analyzer;
using Microsoft.Extensions.Logging;
using MITEVEX.J1Comm.Data;
using MITEVEX.VComOverBle;

using static AASW08_Lib.Core.Communication.Request;
using static AASW08_Lib.Core.Communication.J1.J1CommandsExtensions;
using Analysis = mitevex.j1grpc.Analysis;
using Fuel = mitevex.j1grpc.Fuel;

namespace EVVARIO.Services {
    public sealed partial class JBleAnalyzerService : JAnalyzerService {
        async Task<bool> PatchFuels(CancellationToken cancellationToken) {
            try {
                var PatchRequest1 = J1BuildHeader(Request.Tag.C50);
                var request = Request.NewAsync(PatchRequest1) ;
                // A false send result or a true b(request) both jump to the catch, so a failed
                // list fetch returns false before FuelsValid is touched.
                if (! await h.AddRequestAsync(request, cancellationToken).ConfigureAwait(false) || b(request)) {
                    throw new Exception($"Fuel list:s = error, {request?.Error}, responses = {request?.Responses?.Count}");
                }

                // ParseFrom throws on a malformed payload, which also ends in the catch and leaves
                // FuelsValid as it was, since the Clear below has not run yet.
                FuelElements fuels  = FuelElements.Parser.ParseFrom( request.Responses.J1GetPayload());
                this.AS_I("Number of fuel lists = " + fuels?.List?.Count); ;

                // The list is emptied only after the index has arrived, then refilled one fuel at
                // a time; a fuel whose detail request fails is logged and left out, so FuelsValid
                // can end up shorter than fuels.List.
                this.FuelsValid.Clear();
                foreach(FuelElement fuelEl in fuels.List) {
                    // This adds at least 200 ms per fuel, e.g. 10 fuels cost 2 s of waiting, and
                    // the delay is not tied to cancellationToken.
                    await Task.Delay( 200); // avoid flooding
                    // Each detail request carries a FuelQuery whose FuelId is the Index of the
                    // list entry.
                    var PatchRequest = J1BuildPayload(J1BuildHeader(Request.Tag.C51), new FuelQuery() { FuelId = fuelEl.Index }.ToByteArray());
                    var req = Request.NewAsync(PatchRequest);
                    if ( ! await h.AddRequestAsync(req, cancellationToken).ConfigureAwait(false)  || b(req)) {
                        this.AS_W("Get fuel failed, ID = " + fuelEl.Index);
                    }
                    else {
                        var fuel = Fuel.Parser.ParseFrom(req.Responses.J1GetPayload());
                        FuelsValid.Add(new J1Fuel(fuel) );
                        this.AS_I($"Loaded fuel ID =" + fuel?.FuelId);
                    }
                }
                // True once the list was parsed, even if every detail request failed.
                return fuels != null;
            }
            catch (Exception ex) {
                this.AS_E(TAG, ex);
                return false;
            }
        }

        async Task<bool> PatchInfo(CancellationToken cancellationToken) {
            try {
                var PatchRequest = J1BuildHeader(Request.Tag.C52);
                var request = Request.NewAsync(PatchRequest) ;
                if ( ! await h.AddRequestAsync(request, cancellationToken).ConfigureAwait(false)  || b(request)) {
                    throw new Exception($"Infoservice get failed, {request?.Error}, responses = {request?.Responses?.Count}");
                }
                var info = AddressDetails.Parser.ParseFrom(request.Responses.J1GetPayload());
                // The parsed AddressDetails goes to InfoserviceGet before success is reported; a
                // failed exchange or parse skips that call and returns false.
                this.InfoserviceGet(info);
                return info != null;
            }
            catch (Exception ex) {
                this.AS_E("Infoservice", ex);
                return false;
            }
        }
        
        async Task<Analysis> UploadAnalysis(Analysis analysisToUpload, CancellationToken cancellationToken) {
            try {
                var PatchRequest = J1BuildPayload(J1BuildHeader(Request.Tag.C53), analysisToUpload.ToByteArray());

                var request = Request.NewAsync(PatchRequest);
                // The upload gets a 19000 ms timeout and progressUpload as its Action, while the
                // other requests in this file keep the Request defaults.
                request.TimeoutMs = 19000;
                request.Action = this.progressUpload;
                
                if ( ! await h.AddRequestAsync(request, cancellationToken).ConfigureAwait(false)  || b(request)) {
                    throw new Exception($"Analysis upload failed, {request?.Error}, responses = {request?.Responses?.Count}");
                }
                // The Analysis returned is the one parsed from the device reply, a different
                // object from analysisToUpload.
                var analysis = Analysis.Parser.ParseFrom(request.Responses.J1GetPayload());

                this.AS_D($"Analysis with ID {analysis.AnalysisId} successfully uploaded!", TAG);
                return analysis;
            }
            catch (Exception ex) {
                this.AS_E($"Failed to uploaded Analysis", ex, TAG);
                return null;
            }
        }

        async Task<bool> FileTransferUpload(AnalysisAttachment analysisReportAttachment, CancellationToken cancellationToken ) {
            try {
                var PatchRequest = J1BuildHeader(Request.Tag.C61);
                var  request = Request.NewAsync(PatchRequest);
                // Only the send result decides success here; b(request) is not consulted and no
                // reply payload is parsed.
                var success = await h.AddRequestAsync(request, cancellationToken).ConfigureAwait(false);
                if ( ! success) {
                    throw new Exception($"File transfer failure, {request?.Error}, responses = { request?.Responses?.Count}");
                }

                this.AS_I("File transfer success");
                return success;
            }
            catch (Exception ex) {
                this.AS_E("File transfer", ex);
                return false;
            }
        }

        async Task<Analysis> UpdateAnalysis(Analysis analysisToUpdate, CancellationToken cancellationToken) {
            try {
                var PatchRequest = J1BuildPayload(J1BuildHeader(Request.Tag.C54), analysisToUpdate.ToByteArray());

                var request = Request.NewAsync(PatchRequest);

                // Same send, check and parse sequence as UploadAnalysis, but with the C54 header,
                // the default timeout and no progress Action.
                if ( ! await h.AddRequestAsync(request, cancellationToken).ConfigureAwait(false)  || b(request)) {
                    throw new Exception($"Analysis update failed, {request?.Error}, responses = {request?.Responses?.Count}");
                }
                var analysis = Analysis.Parser.ParseFrom(request.Responses.J1GetPayload());

                this.AS_D($"Analysis with ID {analysis.AnalysisId} successfully updated!");
                return analysis;
            }
            catch (Exception ex) {
                this.AS_E($"Failed to update Analysis", ex);
                return null;
            }
        }
    }
}
