/*
 * Error-code catalogues are fetched from a cloud REST API, stored through a unit of work under
 * fixed record keys, and read back as observable collections of display models. Diagnosis reports
 * are kept in a local queue and later uploaded. Each saved report carries diagnosis records built
 * from the checked items of a mechanical diagnosis. Upload resolves the vehicle from the stored
 * serial, posts the report, and then pushes the diagnosis records under the returned report id.
 * Uploaded reports are then deleted from the queue. Exceptions are caught in every method and
 * become a null, false or empty result; only some methods log them.
 */
using Besst.Core.DataAccess.Models;
using Besst.Core.Drivers;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.Models;
using Besst.Core.Services.Abstractions.Models.Enums;
using Besst.Core.Services.Abstractions.Models.FirmWare;
using Besst.Core.Services.Abstractions.Models.SystemDiagnosis;
using Besst.Core.Services.Abstractions.SystemDiagnosis;
using Besst.DataAccess.UnitOfWork;
using ElneLia.Common;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Besst.Core.Services.SystemDiagnosis
{
    /// <summary>
    /// Every method creates and disposes its own unit of work, so no storage state is held between
    /// calls. Cloud settings such as the API base, token and timeout come from static members of
    /// other service classes.
    /// </summary>
    public class SystemDiagnosisService:DriverService, ISystemDiagnosisService
    {
        /// <summary>
        /// Source of the short-lived units of work used by each read and write below.
        /// </summary>
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        public SystemDiagnosisService(IDriverFactory driverFactory, ILoginService appSession, ILogger logger, IUnitOfWorkFactory unitOfWorkFactory) : base(driverFactory, appSession, logger, false)
        {
            _unitOfWorkFactory = unitOfWorkFactory;
        }



        /// <summary>
        /// Posts the token and two fixed form values and returns the deserialized catalogue.
        /// Returns null when the request throws, the status is not OK, or no body could be
        /// deserialized.
        /// </summary>
        public async Task<CloudErrorCode> GetErrorCodeFromCloud()
        {
            CloudErrorCode cloudErrorCode = null;
            try
            {
                // With ThrowOnAnyError set, a timeout or HTTP failure surfaces as an exception,
                // which the empty catch turns into a null result.
                var options = new RestClientOptions(BesstService.BesstApi + "error/list")
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout
                };
                var client = new RestClient(options);
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
                var request = new RestRequest
                {
                    Method = Method.Post,
                };
                request.AddParameter("token", BesstService.BesstToken);
                request.AddParameter("client", "3");
                request.AddParameter("version", "1");
                // The response is deserialized with camel-case property names, matching the
                // serializer settings registered just above.
                var response = await client.ExecuteAsync<CloudErrorCode>(request);
                if (response is not null && response.Data is not null && response.StatusCode == HttpStatusCode.OK)
                {
                    cloudErrorCode = response.Data;
                }
            }
            catch (Exception)
            {
            }
            return cloudErrorCode;
        }

        /// <summary>
        /// Maps cloud entries to storage models and writes them all as one record, so a later call
        /// with a shorter list stands in for the earlier one. Returns false and logs if anything
        /// throws, including a null errorInfos.
        /// </summary>
        public Task<bool> SaveCloudErrorCode(List<ErrorInfo> errorInfos)
        {
            bool result = false;
            try
            {
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<ErrorCodeModel>();
                    List<ErrorCodeInfoModel> errorCodeModels = new();
                    foreach (var item in errorInfos)
                    {
                        // A null Solution is stored as an empty list, so entries written here
                        // never hold a null Solution.
                        ErrorCodeInfoModel model = new ErrorCodeInfoModel()
                        {
                            Id = item.Id,
                            Code = item.Code,
                            Desc = item.Desc,
                            File = item.File,
                            Video = item.Video,
                            Remark = item.Remark,
                            Target = item.Target,
                            Name = item.Name,
                            Solution = item.Solution == null ? new List<string>() : item.Solution
                        };
                        errorCodeModels.Add(model);
                    }

                    var data = new ErrorCodeModel()
                    {
                        ErrorCodes = errorCodeModels
                    };
                    // The whole catalogue lives under this single key; GetErrorCodeList reads the
                    // same key.
                    repository.Upsert("ErrorCodeKey", data);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【SaveCloudErrorCode】Error：{ex.Message}");
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Reads the record saved by SaveCloudErrorCode and converts each entry to a display model.
        /// A missing record gives an empty collection.
        /// </summary>
        public Task<ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode>> GetErrorCodeList()
        {
            ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode> errorCodes = new();
            try
            {
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<ErrorCodeModel>();
                    // The null-conditional and fallback make an absent record or a null list
                    // behave like an empty catalogue rather than throwing.
                    var result = repository.GetById("ErrorCodeKey")?.ErrorCodes ?? new List<ErrorCodeInfoModel>();
                    foreach (var item in result)
                    {
                        // Solution lines are joined with CRLF into one string. For example,
                        // ["Check cable", "Restart"] becomes "Check cable\r\nRestart". A null
                        // Solution would throw inside the loop.
                        Abstractions.Models.SystemDiagnosis.ErrorCode errorCode = new()
                        {
                            Id = item.Id,
                            Code = item.Code,
                            Desc = item.Desc,
                            File = item.File,
                            Video = item.Video,
                            Remark = item.Remark,
                            Target = item.Target,
                            Name = item.Name,
                            Solution = string.Join("\r\n", item.Solution)
                        };
                        errorCodes.Add(errorCode);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【GetErrorCodeList】Error：{ex.Message}");
            }
            // Entries are added to the returned collection as they are built. If one throws, the
            // entries converted before it are still returned.
            return Task.FromResult(errorCodes);
        }


        /// <summary>
        /// Fetches the entries for one language and wraps them with Code set to 0 locally. Returns
        /// null if the request fails or yields no data, and logs the exception.
        /// </summary>
        public async Task<CloudErrorCodeByLanguage> GetAllErrorCodeFromCloudBySingle(string language)
        {
            CloudErrorCodeByLanguage cloudErrorCode = null;
            try
            {
                var options = new RestClientOptions(BesstService.BesstApi + "componentError/findAllByLanguage")
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout
                };
                var client = new RestClient(options);
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
                var request = new RestRequest
                {
                    Method = Method.Get,
                };
                request.AddParameter("language", language);
                request.AddParameter("token", BesstService.BesstToken);
                var response = await client.ExecuteAsync<List<AllErrorInfo>>(request);
                if (response is not null && response.Data is not null && response.StatusCode == HttpStatusCode.OK)
                {
                    // The Code of 0 is set here and is not read from the response; only the list
                    // comes from the cloud.
                    cloudErrorCode = new CloudErrorCodeByLanguage() { Code = 0, Data = response.Data };
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【GetAllErrorCodeFromCloudBySingle】Error：{ex.Message}");
            }
            return cloudErrorCode;
        }

        /// <summary>
        /// Reads every stored entry under AllErrorCodeKey with no language filter, so entries of
        /// all languages appear together in stored order.
        /// </summary>
        public Task<ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode>> GetAllErrorCodeListBySingle()
        {
            ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode> errorCodes = new();
            List<Abstractions.Models.SystemDiagnosis.ErrorCode> errorCodeList = new();
            try
            {
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<AllErrorCodeModel>();
                    // Same record that SaveAllCloudErrorCode writes and GetAllErrorCodeList
                    // filters by language.
                    var result = repository.GetById("AllErrorCodeKey")?.ErrorCodes ?? new List<AllErrorCodeInfoModel>();

                    foreach (var item in result)
                    {
                        Abstractions.Models.SystemDiagnosis.ErrorCode errorCode = new()
                        {
                            Id = item.Id,
                            Code = item.Code,
                            Desc = item.Desc,
                            File = item.File,
                            Video = item.Video,
                            Remark = item.Remark,
                            Target = item.Target,
                            Name = item.Name,
                            Solution = string.Join("\r\n", item.Solution)
                        };
                        errorCodeList.Add(errorCode);
                    }

                    // The collection is built only after the whole loop succeeds. A throw part-way
                    // leaves the empty collection created at the start.
                    errorCodes = new ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode>(errorCodeList);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【GetAllErrorCodeListBySingle】Error：{ex.Message}");
            }
            return Task.FromResult(errorCodes);
        }

        /// <summary>
        /// Fetches the full catalogue as a dictionary from string keys to entry lists and wraps it
        /// with Code set to 0. Any failure yields null without logging.
        /// </summary>
        public async Task<AllCloudErrorCode> GetAllErrorCodeFromCloud()
        {
            AllCloudErrorCode allCloudErrorCode = null;
            try
            {
                var options = new RestClientOptions(BesstService.BesstApi + "componentError/findAllGroupByCode")
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout
                };
                var client = new RestClient(options);
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
                var request = new RestRequest
                {
                    Method = Method.Get,
                };
                request.AddParameter("token", BesstService.BesstToken);
                // The body must deserialize as a JSON object whose values are arrays of entries;
                // otherwise Data is null and the method returns null.
                var response = await client.ExecuteAsync<Dictionary<string, List<AllErrorInfo>>>(request);
                if (response is not null && response.Data is not null && response.StatusCode == HttpStatusCode.OK)
                {
                    allCloudErrorCode = new AllCloudErrorCode() { Code = 0, Data = response.Data };
                }
            }
            catch (Exception)
            {
            }
            return allCloudErrorCode;
        }

        /// <summary>
        /// Persists the multi-language catalogue as one record under AllErrorCodeKey, keeping
        /// Language and Weight so readers can filter by language. Returns false and logs on any
        /// exception.
        /// </summary>
        public Task<bool> SaveAllCloudErrorCode(List<AllErrorInfo> errorInfos)
        {
            bool result = false;
            try
            {
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<AllErrorCodeModel>();
                    List<AllErrorCodeInfoModel> errorCodeModels = new();
                    foreach (var item in errorInfos)
                    {
                        // This model takes SolutionList from the cloud entry, not Solution, and
                        // stores an empty list when it is null.
                        AllErrorCodeInfoModel model = new AllErrorCodeInfoModel()
                        {
                            Id = item.Id,
                            Code = item.Code,
                            Desc = item.Desc,
                            File = item.File,
                            Video = item.Video,
                            Remark = item.Remark,
                            Target = item.Target,
                            Name = item.Name,
                            Language = item.Language,
                            Weight = item.Weight,
                            Solution = item.SolutionList == null ? new List<string>() : item.SolutionList
                        };
                        errorCodeModels.Add(model);
                    }

                    var data = new AllErrorCodeModel()
                    {
                        ErrorCodes = errorCodeModels
                    };
                    // Upsert creates the record on the first save and rewrites the whole list on
                    // later ones.
                    repository.Upsert("AllErrorCodeKey", data);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【SaveAllCloudErrorCode】Error：{ex.Message}");
            }
            return Task.FromResult(result);
        }

        /// <summary>
        /// Returns stored entries for one language, ordered by Code. If that language has no
        /// entries, English entries are returned instead. For example, requesting "de" when only
        /// "en" and "fr" are stored gives the English list.
        /// </summary>
        public Task<ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode>> GetAllErrorCodeList(string language)
        {
            ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode> errorCodes = new();
            List<Abstractions.Models.SystemDiagnosis.ErrorCode> errorCodeList = new();
            try
            {
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<AllErrorCodeModel>();
                    var result = repository.GetById("AllErrorCodeKey")?.ErrorCodes ?? new List<AllErrorCodeInfoModel>();
                    // Filtering happens in memory after the whole record is loaded.
                    var lanList = result.Where(x => x.Language == language).OrderBy(x => x.Code).ToList();
                    // The fallback runs only when the requested language matches nothing. If
                    // English is also absent, the result is empty.
                    if(lanList.Count == 0)
                    {
                        lanList = result.Where(x => x.Language == "en").OrderBy(x => x.Code).ToList();
                    }
                    foreach (var item in lanList)
                    {
                        Abstractions.Models.SystemDiagnosis.ErrorCode errorCode = new()
                        {
                            Id = item.Id,
                            Code = item.Code,
                            Desc = item.Desc,
                            File = item.File,
                            Video = item.Video,
                            Remark = item.Remark,
                            Target = item.Target,
                            Name = item.Name,
                            Solution = string.Join("\r\n", item.Solution)
                        };
                        errorCodeList.Add(errorCode);
                    }

                    errorCodes = new ObservableCollection<Abstractions.Models.SystemDiagnosis.ErrorCode>(errorCodeList);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【GetAllErrorCodeList】Error：{ex.Message}");
            }
            return Task.FromResult(errorCodes);
        }

        /// <summary>
        /// Appends one report to the local queue under ReportKey, stamped with a new Guid, the
        /// current local time and the logged-in user id if any. Both sync flags start false, so
        /// SyncReport picks the report up later. Returns false and logs on any exception, such as a
        /// null reportDataObj.
        /// </summary>
        public async Task<bool> SaveReport(string sn,string defect, JObject reportDataObj, MechanicalDiagnosisInfo mechanicalDiagnosisInfo)
        {
            bool isSuccess = false;
            try
            {
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<ReportModel>();

                    // The queue is a single record holding every report; the first save creates
                    // it.
                    var report = repository.GetById("ReportKey");
                    if(report is null)
                    {
                        report = new ReportModel()
                        {
                            Reports = new List<ReportInfoModel>()
                        };
                    }
                    var reports = report.Reports;
                    // A missing user leaves UserId null, and the report is still saved.
                    var userModel = await AppSession.GetUserFormDB();
                   
                    // Vehicle id, comment and file start empty. SyncReport fills the vehicle id
                    // from the serial at upload time rather than from this field.
                    string vehicleId = "";
                    string comment = "";
                    string file = "";
                    ReportInfoModel reportInfoModel = new ReportInfoModel()
                    {
                        Guid = Guid.NewGuid(),
                        CTLSN = sn,
                        CreateTime = DateTime.Now,
                        Vehicle_Id = vehicleId,
                        Report_Data = reportDataObj.ToString(),
                        Comment = comment,
                        Defect = defect,
                        File = file,
                        UserId = userModel?.UserId,
                        IsSync = false,
                        IsSyncBesst = false
                    };

                    // Diagnosis records are built before the report is added, so a saved report
                    // always holds the list SaveDiagnosisInfo produced, possibly empty.
                    reportInfoModel.DiagnosisDatas = await SaveDiagnosisInfo(mechanicalDiagnosisInfo);
                    reports.Add(reportInfoModel);
                    // The whole queue record is written back, including the earlier reports it was
                    // loaded with.
                    repository.Upsert("ReportKey", report);
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError($"【SaveReport】Error：{ex.Message}");
            }
            return isSuccess;
        }

        /// <summary>
        /// Uploads every queued report not yet marked IsSync, then removes those that succeeded.
        /// Reports whose vehicle cannot be resolved or whose upload fails stay queued for the next
        /// call. Returns true once the cleanup is written, even if no report was uploaded. An
        /// exception anywhere returns false and skips the cleanup.
        /// </summary>
        public async Task<bool> SyncReport()
        {
            bool isSuccess = false;
            try
            {
                // The user's token is preferred; a missing user or blank token falls back to the
                // service token.
                var loginInfo= await AppSession.GetUserFormDB();
                string token = loginInfo is not null&&!string.IsNullOrWhiteSpace(loginInfo.Token)?loginInfo.Token:"";
                if (string.IsNullOrWhiteSpace(token))
                {
                    token=BesstService.BesstToken;
                }
                using (IUnitOfWork uow = _unitOfWorkFactory.Create())
                {
                    var repository = uow.GetRepository<ReportModel>();
                    var report = repository.GetById("ReportKey");
                    // No queue record means nothing to upload, and the result is false.
                    if (report is null)
                    {
                        return isSuccess;
                    }
                    var reports = report.Reports;
                    // The list holds the same objects as reports, so setting IsSync on them is
                    // what the cleanup below reads.
                    var needSyncList = reports.Where(x => !x.IsSync).ToList();
                    for (int i = 0; i < needSyncList.Count; i++)
                    {
                        var reportInfoModel= needSyncList[i];
                        // A report without a serial is looked up with a fixed serial instead, so
                        // the vehicle lookup always receives a non-empty value.
                        var sn = reportInfoModel.CTLSN;
                        if (string.IsNullOrEmpty(sn))
                            sn = "123456789";
                        // GetBikeId returns Id -1 when the vehicle is not found or the lookup
                        // fails; such reports are skipped and kept.
                        var bikeData = await GetBikeId(sn);
                        if (bikeData.Vehicle != null && bikeData.Vehicle.Id != -1)
                        {
                            long vehicle_id = bikeData.Vehicle.Id;
                            // A timeout or HTTP error comes back in the response rather than as an
                            // exception, so it fails only this report and the uploaded ones are still
                            // cleared below.
                            var options = new RestClientOptions(BesstService.BesstApi + "vehicle/report-save")
                            {
                                ThrowOnAnyError = false,
                                MaxTimeout = BesstService.Timeout
                            };
                            // The client is disposed at the end of each loop pass, so each report
                            // gets its own client.
                            using var client = new RestClient(options);
                            client.UseNewtonsoftJson(new JsonSerializerSettings()
                            {
                                ContractResolver = new CamelCasePropertyNamesContractResolver()
                            });
                            var request = new RestRequest
                            {
                                Method = Method.Post,
                            };
                            request.AddParameter("comment", string.IsNullOrWhiteSpace(reportInfoModel.Comment) ? "" : reportInfoModel.Comment);
                            request.AddParameter("defect", string.IsNullOrWhiteSpace(reportInfoModel.Defect) ? "" : reportInfoModel.Defect);
                            request.AddParameter("file", string.IsNullOrWhiteSpace(reportInfoModel.File) ? "" : reportInfoModel.File);
                            // An empty Report_Data is sent as an empty string. Otherwise the
                            // stored JSON is patched before sending.
                            string reportData = "";
                            if (!string.IsNullOrWhiteSpace(reportInfoModel.Report_Data))
                            {
                                // Report_Data must parse to a JSON object with a device.vehicle
                                // object. If not, the cast or indexer throws, which ends the whole
                                // pass before the cleanup runs.
                                var reportJson = (JObject)JsonConvert.DeserializeObject(reportInfoModel.Report_Data);
                                // The vehicle id and serial inside the report are replaced by the
                                // values the cloud returned for the component serial.
                                reportJson["device"]["vehicle"]["id"] = bikeData.Vehicle.Id;
                                reportJson["device"]["vehicle"]["sn"] = bikeData.Vehicle.SN;
                                reportData = reportJson.ToString();
                            }

                            request.AddParameter("report_data", reportData);
                            request.AddParameter("vehicle_id", vehicle_id);
                            request.AddParameter("token", token);
                            // Because errors do not throw here, a failed upload leaves the report
                            // unsynced and the loop moves on.
                            var response = await client.ExecuteAsync<ReturnSaveReportResult>(request);

                            if (response is not null && response.Data is not null && response.StatusCode == HttpStatusCode.OK)
                            {
                                var saveResult = response.Data;
                                // Only a zero result code counts as a saved report. Its returned
                                // report id links the diagnosis records in the next call.
                                if (saveResult.Code == 0)
                                {
                                    var report_id = saveResult.Data.Report_Id;
                                    // The report is marked uploaded before the diagnosis push, so
                                    // it is removed below even if that push fails.
                                    reportInfoModel.IsSync = true;

                                    //同步诊断信息  SyncDiagnosisToBesst
                                    if (await SyncDiagnosisToBesst(vehicle_id, report_id, reportInfoModel.DiagnosisDatas))
                                    {
                                        // This flag is set only in memory on the object; whether
                                        // it survives depends on the report still being in the
                                        // list written below.
                                        reportInfoModel.IsSyncBesst= true;
                                    }
                                }
                            }
                        }
                    }
                    //清除已上传的
                    report = repository.GetById("ReportKey");
                    // Removal runs on a list read again from storage, so it matches entries by
                    // Guid rather than by object reference.
                    var lists = report.Reports;
                    // Guids come from the first-loaded list, where the IsSync flags were set
                    // during the loop.
                    var syncGuidList = reports.Where(x => x.IsSync).Select(x => x.Guid).ToList();
                    lists.RemoveAll(x => syncGuidList.Contains(x.Guid));
                    // Writes the shrunken queue back, deleting every uploaded report in one
                    // update.
                    repository.Update("ReportKey", report);
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {

            }
            return isSuccess;
        }

        /// <summary>
        /// Builds diagnosis records from the checked items of a mechanical diagnosis. Every record
        /// shares one timestamp and the current user id, or null. If something throws part-way, the
        /// records built so far are returned; a null FirmWareInfos gives an empty list.
        /// </summary>
        public async Task<List<DiagnosisData>> SaveDiagnosisInfo(MechanicalDiagnosisInfo mechanicalDiagnosisInfo)
        {
            var diagnosisDatas = new List<DiagnosisData>();
            try
            {
                var userModel = await AppSession.GetUserFormDB();
                long? userId = userModel?.UserId;
                // One timestamp for the whole batch, so all records from one diagnosis share the
                // same OccurrenceTime.
                var dateTime = DateTime.Now;

                var firmWareInfos = mechanicalDiagnosisInfo.FirmWareInfos;
                // Each firmware entry contributes one Defect record per checked problem item. For
                // example, an entry with two checked items adds two records, each with the entry's
                // serial and device and its Code as ParentCode.
                for (int i = 0; i < firmWareInfos.Count; i++)
                {
                    var firmWareInfo = firmWareInfos[i];
                    // Entries with no checked items add nothing.
                    if (firmWareInfo.FirmWareProblemItems.Count(x => x.IsChecked) > 0)
                    {
                        var device = firmWareInfo.Device;
                        string sn = firmWareInfo.SeriesNumber;
                        var firmWareProblemItems = firmWareInfo.FirmWareProblemItems.Where(x => x.IsChecked).ToList();
                        foreach (var item in firmWareProblemItems)
                        {
                            DiagnosisData diagnosisData = new()
                            {
                                SN = sn,
                                Device = device,
                                DiagonsisType = DiagonsisType.Defect,
                                UserId = userId,
                                Code = item.Code,
                                ParentCode = firmWareInfo.Code,
                                OccurrenceTime = dateTime
                            };
                            diagnosisDatas.Add(diagnosisData); 
                        }
                    }
                }
                // Checked error codes add Error records with no device or serial. For example, two
                // firmware entries with 2 and 0 checked items plus 1 checked error code give 3
                // records in total.
                var firmWareErrorCodes = mechanicalDiagnosisInfo.FirmWareErrorCodes;
                if (firmWareErrorCodes is not null && firmWareErrorCodes.Count > 0)
                {
                    var items = firmWareErrorCodes.Where(x => x.IsChecked).ToList();
                    for (int j = 0; j < items.Count; j++)
                    {
                        var item= items[j];
                        // The error code's Name is stored as the record's Code, and ParentCode is
                        // left unset.
                        DiagnosisData diagnosisData = new()
                        {
                            DiagonsisType = DiagonsisType.Error,
                            UserId = userId,
                            Device = DEVICE.None,
                            Code = item.Name,
                            OccurrenceTime = dateTime
                        };
                        diagnosisDatas.Add(diagnosisData);
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return diagnosisDatas;
        }

        /// <summary>
        /// Posts the diagnosis records, serialized to one JSON form field, together with the
        /// vehicle id and the cloud report id. True requires an OK status, a deserialized body with
        /// Success set, and an inner Result of true.
        /// </summary>
        public async Task<bool> SyncDiagnosisToBesst(long vehicleId, long diagnosisReportId, List<DiagnosisData> diagnosisDatas)
        {
            bool isSuccess = false;
            try
            {
                var api = "http://report-service.example:9899/";
                string method = "sysDiagonsisReport/adds";

                // The endpoint is fixed in this method rather than taken from the API base, and
                // its timeout comes from the manage service settings.
                var options = new RestClientOptions(api+method)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstManageService.Timeout
                };
                var client = new RestClient(options);
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
                var request = new RestRequest
                {
                    Method = Method.Post,
                };
                // The records are serialized with default JsonConvert settings, not the camel-case
                // settings registered on the client.
                string inputs = JsonConvert.SerializeObject(diagnosisDatas);
                request.AddParameter("vehicleId", vehicleId);
                request.AddParameter("diagnosisReportId", diagnosisReportId);
                request.AddParameter("inputs", inputs);
                var response = await client.ExecuteAsync<SyncAddProAuthsResult>(request);

                // A thrown request error or any failed check leaves the result false; nothing is
                // retried here.
                if (response is not null && response.Data is not null && response.Data.Success && response.StatusCode == HttpStatusCode.OK)
                {
                    if(response.Data.Data.Result)
                        isSuccess = true;
                }
            }
            catch (Exception ex)
            {

            }
            return isSuccess;
        }


        /// <summary>
        /// Looks up the vehicle containing a component with the given serial. Returns a placeholder
        /// with Id -1 and an empty SN when the lookup fails or the result code is not zero.
        /// SyncReport uses that Id -1 to skip a report.
        /// </summary>
        public async Task<BikeData> GetBikeId(string sn)
        {
            // Preset so callers can read Vehicle.Id without a null check on the failure paths.
            BikeData bikeData = new BikeData() { Vehicle=new BikeInfo() { SN="",Id=-1} };
            try
            {
                var loginInfo = await AppSession.GetUserFormDB();
                // Same token choice as SyncReport: the user's token if present, else the service
                // token.
                string token = loginInfo is not null && !string.IsNullOrWhiteSpace(loginInfo.Token) ? loginInfo.Token : "";
                if (string.IsNullOrWhiteSpace(token))
                {
                    token = BesstService.BesstToken;
                }
                var options = new RestClientOptions(BesstService.BesstApi + "vehicle/bom-by-component-sn")
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstService.Timeout
                };

                //Create Rest Client
                var client = new RestClient(options);
                client.UseNewtonsoftJson(new JsonSerializerSettings()
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
                //Create a request
                var request = new RestRequest
                {
                    Method = Method.Get,
                };
                request.AddParameter("sn", sn);
                request.AddParameter("token", token);

                var response = await client.ExecuteAsync<ReturnBikeResult>(request);

                if (response is not null && response.Data is not null && response.StatusCode == HttpStatusCode.OK)
                {
                    var data = response.Data;
                    // Only a zero code replaces the placeholder with the returned data.
                    if (data.Code == 0)
                    {
                        bikeData =data.Data;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return bikeData;
        }
    }
}
