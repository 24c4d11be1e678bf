/*
 * Fills the shared Configuration object first from locally stored key/value pairs and then from
 * the server, saving server values that differ from the local ones. Keys are colon-separated
 * property paths resolved by reflection, so "A:B" sets property B of the object held in property
 * A. LoadApplicationConfiguration applies the stored values, then starts a GET to
 * /app/configuration through the authorization service. When that request succeeds, only new or
 * changed pairs are applied, and those that actually land on a property are saved as inserts or
 * updates. The object is changed in place, so server values appear only once the response arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BestHTTP;
using TELTALIA.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace TELTALIA.DataAccess
{
    public class ConfigurationService
    {
        private readonly IAuthorizationService _authorizationService;
        private readonly ConfigurationValueRepository _configurationValueRepository;
        private readonly Configuration _applicationConfiguration;
        private readonly ILogger _logger;
        private readonly IHCVApplication _application;

        public ConfigurationService(IAuthorizationService authorizationService, ConfigurationValueRepository applicationConfigurationEntryRepository, Configuration applicationConfiguration, ILogger logger, IHCVApplication application)
        {
            _authorizationService = authorizationService;
            _configurationValueRepository = applicationConfigurationEntryRepository;
            _applicationConfiguration = applicationConfiguration;
            _logger = logger;
            _application = application;
        }
        
        public void LoadApplicationConfiguration()
        {
            // This snapshot of stored values is used both to fill the object now and as the
            // baseline that server values are compared against later.
            var currentConfiguration = _configurationValueRepository.GetAll().ToDictionary(x => x.Key, x => x.Value);
            var addedValues = new Dictionary<string, string>();
            try
            {
                AddValuesToObject(_applicationConfiguration, currentConfiguration, "", addedValues);
            }
            catch (Exception e)
            {
                // A failure while applying local values is logged, but the server fetch still
                // runs.
                _logger.LogError(e, "Error while loading application configuration from local database.");
            }

            FetchConfigurationFromServer(currentConfiguration);
        }

        private void FetchConfigurationFromServer(Dictionary<string, string> currentConfiguration)
        {
            var req = new HTTPRequest(new Uri($"{_application.ServerURL}/app/configuration"), HTTPMethods.Get, (request, response) =>
            {
                if (response != null && response.IsSuccess)
                {
                    // The server body is expected to be a JSON array of objects with "key" and
                    // "value" fields.
                    var newConfiguration = new Dictionary<string, string>();
                    foreach (var token in JArray.Parse(response.DataAsText))
                    {
                        newConfiguration.Add(token["key"].ToString(), token["value"].ToString());
                    }

                    try
                    {
                        var diff = GetDiff(newConfiguration, currentConfiguration);
                        // New and changed pairs are merged into one map, so server values equal to
                        // the stored ones are neither reapplied nor saved.
                        var mergedPairs = diff.newValues.Union(diff.changedValues).ToDictionary(pair => pair.Key, pair => pair.Value);
                        var keys = new Dictionary<string, string>();
                        AddValuesToObject(_applicationConfiguration, mergedPairs, "", keys);
                        // The second diff runs only on the keys that matched a property and
                        // parsed, so keys with no matching property or with bad numbers are never
                        // saved. It splits them again into inserts and updates against the
                        // original snapshot.
                        var (newValues, changedValues) = GetDiff(keys, currentConfiguration);
                        _configurationValueRepository.Save(
                            newValues.Select(x => new ConfigurationValue() { Key = x.Key, Value = x.Value }),
                            changedValues.Select(x => new ConfigurationValue() { Key = x.Key, Value = x.Value }),
                            null);
                    }
                    catch (Exception e)
                    {
                        _logger.LogError(e, "Error while loading application configuration from server.");
                    }
                }
            });
            _authorizationService.AuthorizeAndSendRequest(
                req, result => { });
        }
        
        /// <summary>
        /// Compares keys with ordinal string comparison. For current {A:1, B:2} and incoming {A:1,
        /// B:3, C:4}, the result is new {C:4} and changed {B:3}. A is dropped because it is
        /// unchanged, and keys present only in current are ignored.
        /// </summary>
        private (Dictionary<string, string> newValues, Dictionary<string, string> changedValues) GetDiff(
            Dictionary<string, string> newValues, Dictionary<string, string> currentValues)
        {
            var newValuesDictionary = new Dictionary<string, string>();
            var changedValuesDictionary = new Dictionary<string, string>();
            
            foreach (var valuePair in newValues)
            {
                if (!currentValues.ContainsKey(valuePair.Key))
                {
                    newValuesDictionary.Add(valuePair.Key, newValues[valuePair.Key]);
                }

                if (currentValues.ContainsKey(valuePair.Key) &&
                    !currentValues[valuePair.Key].Equals(newValues[valuePair.Key],
                        StringComparison.Ordinal))
                {
                    changedValuesDictionary.Add(valuePair.Key, newValues[valuePair.Key]);
                }
            }

            return (newValuesDictionary, changedValuesDictionary);
        }
        
        /// <summary>
        /// Walks the public properties of o, building each key from keyPrefix. A property on
        /// Network named Timeout gets the key "Network:Timeout".
        /// </summary>
        private static void AddValuesToObject(object o, Dictionary<string, string> values, string keyPrefix, Dictionary<string, string> addedValues)
        {
            var properties = o.GetType().GetProperties();
            foreach (var propertyInfo in properties)
            {
                var key = string.IsNullOrEmpty(keyPrefix) ? propertyInfo.Name : $"{keyPrefix}:{propertyInfo.Name}";
                // A value is applied only to string, int, double or decimal properties. A numeric
                // value that fails to parse leaves the property unchanged and is not recorded in
                // addedValues.
                if (values.ContainsKey(key))
                {
                    if (propertyInfo.PropertyType == typeof(string))
                    {
                        propertyInfo.SetValue(o, values[key]);
                        addedValues.Add(key, values[key]);
                    }
                    else if (propertyInfo.PropertyType == typeof(int))
                    {
                        if (int.TryParse(values[key], out var intValue))
                        {
                            propertyInfo.SetValue(o, intValue);
                            addedValues.Add(key, values[key]);
                        }
                    }
                    else if (propertyInfo.PropertyType == typeof(double))
                    {
                        if (double.TryParse(values[key], out var doubleValue))
                        {
                            propertyInfo.SetValue(o, doubleValue);
                            addedValues.Add(key, values[key]);
                        }
                    }
                    else if (propertyInfo.PropertyType == typeof(decimal))
                    {
                        if (decimal.TryParse(values[key], out var decimalValue))
                        {
                            propertyInfo.SetValue(o, decimalValue);
                            addedValues.Add(key, values[key]);
                        }
                    }
                }
                else
                {
                    // When the key is absent, the property is treated as a nested section. A null
                    // value is replaced with a new instance built by its parameterless
                    // constructor, then the walk recurses using this key as the prefix.
                    var newObject = propertyInfo.GetValue(o);
                    if (newObject == null)
                    {
                        newObject = Activator.CreateInstance(propertyInfo.PropertyType);
                        propertyInfo.SetValue(o, newObject);
                    }
                    AddValuesToObject(newObject, values, key, addedValues);
                }
            }
        }
    }
}
