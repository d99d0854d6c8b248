/*
 * Saves and loads export and import file paths in a local repository under fixed keys, and fetches
 * a user's upper rate limit from a remote HTTP service. Each repository method opens its own unit
 * of work, does its work synchronously and returns an already completed Task. On failure it logs
 * the error and returns null. The remote call returns a default result with Success false and Data
 * "0" unless the service answers OK with a successful body.
 */
using Besst.Core.DataAccess.Models;
using Besst.Core.Drivers;
using Besst.Core.Services.Abstractions;
using Besst.Core.Services.Abstractions.CanResponse;
using Besst.Core.Services.Abstractions.Models.ParameterSetting;
using Besst.Core.Services.Abstractions.ParameterSettings;
using LiteDB;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Net;
using System.Threading.Tasks;
using Besst.DataAccess.UnitOfWork;

namespace Besst.Core.Services.ParameterSettings
{
    public class ParameterSettingService : DriverService, IParameterSettingService
    {
        private readonly ICanReadService _canReadService;
        private readonly ILogger _logger;
        /// <summary>
        /// Each repository method creates and disposes its own unit of work from this factory, so
        /// no database handle is held between calls.
        /// </summary>
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        public ParameterSettingService(IDriverFactory driverFactory, ICanReadService canReadService, ILoginService appSessionService, ILogger logger, IUnitOfWorkFactory unitOfWorkFactory) : base(driverFactory, appSessionService, logger, false)
        {
            _canReadService = canReadService;
            _logger = logger;
            _unitOfWorkFactory = unitOfWorkFactory;
        }

        public Task<FilePathModel> GetExportFilePathFromDB()
        {
            FilePathModel filePathModel = null;
            try
            {
                // The using declaration disposes the unit of work when the try block exits,
                // including when an exception is thrown.
                using var unitOfWork = _unitOfWorkFactory.Create();
                var filePathModelRepository = unitOfWork.GetRepository<FilePathModel>();

                // Reads the single record stored under the key "ExportFilePath", which is the key
                // SetExportFilePathToDB writes; if the lookup throws, the method returns null.
                filePathModel = filePathModelRepository.GetById("ExportFilePath");
            }
            catch (Exception exception)
            {
                _logger.LogError($"【GetExportFilePathFromDB】Error：{exception.Message}");
            }

            // Task.FromResult only wraps the already computed value to fit the async interface;
            // nothing runs in the background.
            return Task.FromResult(filePathModel);

        }

        public Task<FilePathModel> SetExportFilePathToDB(string filePath)
        {

            FilePathModel filePathModel = null;
            try
            {
                using var unitOfWork = _unitOfWorkFactory.Create();
                var filePathModelRepository = unitOfWork.GetRepository<FilePathModel>();

                var newFilePathModel = new FilePathModel()
                {
                    Path = filePath,
                };

                // Writes under the same fixed key that GetExportFilePathFromDB reads, so saving
                // again targets the same single record.
                filePathModelRepository.Upsert("ExportFilePath", newFilePathModel);
                // Assigned only after Upsert returns, so a null result tells the caller that the
                // write failed.
                filePathModel = newFilePathModel;
            }
            catch (Exception exception)
            {
                _logger.LogError($"【SetExportFilePathToDB】Error：{exception.Message}");
            }

            return Task.FromResult(filePathModel);
        }

        public Task<FilePathModel> GetImportFilePathFromDB()
        {
            FilePathModel filePathModel = null;
            try
            {
                using var unitOfWork = _unitOfWorkFactory.Create();
                var filePathModelRepository = unitOfWork.GetRepository<FilePathModel>();

                // Uses the key "ImportFilePath", kept separate from the export key so the two
                // paths never overwrite each other.
                filePathModel = filePathModelRepository.GetById("ImportFilePath");
            }
            catch (Exception exception)
            {
                _logger.LogError($"【GetImportFilePathFromDB】Error：{exception.Message}");
            }

            return Task.FromResult(filePathModel);

        }

        public Task<FilePathModel> SetImportFilePathToDB(string filePath)
        {

            FilePathModel filePathModel = null;
            try
            {
                using var unitOfWork = _unitOfWorkFactory.Create();
                var filePathModelRepository = unitOfWork.GetRepository<FilePathModel>();

                var newFilePathModel = new FilePathModel()
                {
                    Path = filePath,
                };

                filePathModelRepository.Upsert("ImportFilePath", newFilePathModel);
                // As with the export path, the model is returned only when the upsert did not
                // throw.
                filePathModel = newFilePathModel;
            }
            catch (Exception exception)
            {
                _logger.LogError($"【SetImportFilePathToDB】Error：{exception.Message}");
            }

            return Task.FromResult(filePathModel);
        }


        public async Task<ParameterRemoteResult<string>> GetUpperRateLimitingAsync(string userName)
        {
            // Default returned on any failure: Success false, an empty message and Data "0".
            // Because of it, callers always get a non-null result.
            var upperLimitRateResult = new ParameterRemoteResult<string>() { Success = false, Message = "", Data = "0" };

            try
            {
                string strURL = "http://parameter-service.example:9899/";
                string resource = "userLimit/getUpperValue";
                var options = new RestClientOptions(strURL + resource)
                {
                    ThrowOnAnyError = true,
                    MaxTimeout = BesstManageService.Timeout,
                };

                using var client = new RestClient(options);
                // The camel-case resolver maps the service's camelCase JSON names onto the
                // result's properties when the body is deserialized.
                client.UseNewtonsoftJson(new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                var request = new RestRequest { Method = Method.Get };

                // Because the request is a GET, userName is sent as a query-string parameter.
                request.AddParameter("userName", userName);
                var response = await client.ExecuteAsync<ParameterRemoteResult<string>>(request);

                // All three checks must pass. A 200 response whose body has Success false keeps
                // the default result, so the server's message is dropped.
                if (response.Data != null && response.Data.Success==true && response.StatusCode == HttpStatusCode.OK)
                {
                    upperLimitRateResult = response.Data;
                }
            }
            catch (Exception exception)
            {
                // Only the exception message is copied into the default result; Success stays
                // false and Data stays "0".
                upperLimitRateResult.Message = exception.Message;
                _logger.LogError(exception, $"[GetUpperRateLimitingAsync]-read upper rate limiting value error");
            }

            return upperLimitRateResult;
        }
    }
}
