/*
 * Sends image bytes to OpenAlpr.GetAlprInfo, parses the returned JSON text with SimpleJSON and
 * hands the callback one CarDetectedModel per entry of the "results" array. Each model repeats the
 * top-level uuid, credit counters, data type and epoch time, and adds that entry's plate and
 * confidence. The callback gets null when the text is empty, when parsing yields null, when
 * "results" is null or when the array is empty, so callers must check for null rather than for an
 * empty list. One shared instance is created lazily through Instance.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DefaultNamespace;
using SimpleJSON;
using UnityEngine;

namespace MrGrpcStreamView {
    public class DetectPlateJob {
        private const string TAG = "[DetectPlateJob]";

        private static DetectPlateJob instance;

        public static DetectPlateJob Instance {
            get {
                if (instance == null) {
                    instance = new DetectPlateJob();
                }

                return instance;
            }
        }

        public async Task GetCarInfo(byte[] data, System.Action<List<CarDetectedModel>> cb) {
            // Awaits the raw JSON text; an empty or null string sends null to the callback and
            // logs an error.
            string resultData = await OpenAlpr.GetAlprInfo(data);

            if (!string.IsNullOrEmpty(resultData)) {
                var resultJson = JSON.Parse(resultData);
                if (resultJson == null) {
                    LogError("OpenAlpr resultData NULL");
                    cb(null);
                    return;
                }
                
                var uuid = resultJson["uuid"];
                var creditMonthUsed = resultJson["credits_monthly_used"];
                var creditMonthTotal = resultJson["credits_monthly_total"];
                var dataType = resultJson["data_type"];
                var epochTime = resultJson["epoch_time"];

                Log(
                    $"Call OpenAlpr => uuid : {uuid}, MonthUsed : {creditMonthUsed}, MonthTotal : {creditMonthTotal}, epochTime : {epochTime}");

                var results = resultJson["results"];
                if (results != null) {
                    Log($"OpenAlpr result Count <= {results.Count}");
                    if (results.Count > 0) {
                        var resultList = new List<CarDetectedModel>();
                        var i = 0;
                        // Walks the array by index until the indexer yields null, instead of
                        // bounding the loop by results.Count; each entry becomes one model, so two
                        // plates give a list of two.
                        while (true) {
                            if (resultJson["results"][i] == null) {
                                break;
                            }
                            var plate = resultJson["results"]?[i]?["plate"];
                        
                            Log($"OpenAlpr result <= {i}, plate : {plate}");
                            var info = new CarDetectedModel() {
                                uuid = uuid,
                                creditMonthUsed = creditMonthUsed,
                                creditMonthTotal = creditMonthTotal,
                                dataType = dataType,
                                epochTime = epochTime,
                                plate = plate,
                                confidence = resultJson["results"]?[i]?["confidence"]
                            };
                        
                            resultList.Add(info);
                        
                            i++;
                        }
                        cb(resultList);
                        
                    }
                    else {
                        cb(null);
                        Log($"OpenAlpr result FAIL");

                    }
                }
                else {
                    cb(null);
                }
            }
            else {
                cb(null);
                LogError("Call OpenAlpr result NULL");
            }
        }

   
        private void Log(string msg) {
            DefaultNamespace.SingletonPattern<DefaultNamespace.Logger>.Instance.LogToFileWithTimeStamp(
                $"{TAG} {msg}");
        }

        /// <summary>
        /// Writes through the same timestamped file logger as Log, so error lines differ only by
        /// their message text.
        /// </summary>
        private void LogError(string msg) {
            DefaultNamespace.SingletonPattern<DefaultNamespace.Logger>.Instance.LogToFileWithTimeStamp(
                $"{TAG} {msg}");
        }
    }
}
