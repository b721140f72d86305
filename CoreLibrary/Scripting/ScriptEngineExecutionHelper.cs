/*
 * Recognises bridge URLs from web content and turns them into ScriptEngine calls. It decodes the
 * URL and takes the function name from before the first '?'. It then cuts the data and return
 * values out of the query by position and parses the data as a JSON string array. The result of a
 * returning call is handed back to the runner, and any failure goes to the runner's
 * HandleExceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using CoreLibrary.App.Logging;
using CoreLibrary.Scripting;
using Newtonsoft.Json;

namespace CoreLibrary.Scripting
{
    public static class ScriptEngineExecutionHelper
    {
        /// <summary>
        /// Call javascript api using a url
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="runner">script runner</param>
        /// <returns>true if the url is a valid js api call</returns>
        public static bool ProcessScriptUrl(string url, IScriptRunner runner)
        {
            // The whole URL is decoded before parsing, so the JSON in the data parameter is read
            // in its unescaped form.
            string decodedUrl = HttpUtility.UrlDecode(url);
            if (decodedUrl.StartsWith("lormeniamobilebridge://"))
            {
                //Helper to parser the url, there should be a cleaner way for this
                try
                {
                    var trimmedUrl = decodedUrl.Substring("lormeniamobilebridge://".Length);
                    
                    // A bridge URL with no '?' makes IndexOf return -1 and Substring throw, which
                    // the generic catch reports.
                    var functionName = trimmedUrl.Substring(0, trimmedUrl.IndexOf('?'));
                    // Everything after the first '?' is the query, further '?' characters included.
                    var queryString = trimmedUrl.Substring(trimmedUrl.IndexOf('?') + 1);
                    var queryParams = ParseQueryString(queryString);

                    var data = queryParams.Get("data");

                    if (data.Equals("undefined"))
                    {
                        throw new ScriptParameterUndefinedException(functionName);
                    }

                    // A single value is wrapped in brackets so it deserializes as a one-element
                    // list, e.g. "abc" with its quotes becomes ["abc"].
                    if(data[0] != '[')
                    {
                        data = string.Format("[{0}]", data);
                    }

                    var paramList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(data);
                   
                    // bool.Parse accepts only true or false, in any letter case.
                    var hasReturnValue = bool.Parse(queryParams["return"]);

                    //calll script function
                    string returnValue = runner.Engine.ExecuteFunction(functionName, paramList, hasReturnValue);

                    if (hasReturnValue)
                    {
                        runner.SaveReturnValue(functionName, returnValue);
                    }
                }
                catch (MissingScriptParameterException ex)
                {
                    runner.HandleExceptions(ex);
                }
                catch (ScriptParameterTypeMismatchException ex)
                {
                    runner.HandleExceptions(ex);
                }
                catch (ScriptParameterUndefinedException ex)
                {
                    runner.HandleExceptions(ex);
                }
                catch (ScriptException ex)
                {
                    runner.HandleExceptions(ex);
                }
                catch (Exception ex)
                {
                    runner.HandleExceptions(ex);
                }
                // Bridge URLs return true whether or not the call succeeded. False means the URL
                // was not a bridge call at all.
                return true;
            }
            return false;
        }

        static NameValueCollection ParseQueryString(string queryString)
        {
            NameValueCollection parsed = new NameValueCollection();

            // Slices the query by fixed markers instead of splitting on '&'. Example:
            // "data=[1,2]&return=false&_='v'" yields data "[1,2]" and return "false". The query
            // must contain "&return" and then "&_='v'", or Substring throws.
            int dataStart = queryString.IndexOf("data") + "data".Length + 1;
            int dataEnd = queryString.IndexOf("&return", dataStart);
            parsed.Add("data", queryString.Substring(dataStart, dataEnd - dataStart));

            int returnStart = queryString.IndexOf("return", dataEnd) + "return".Length + 1;
            int returnEnd = queryString.IndexOf("&_='v'", returnStart);
            parsed.Add("return", queryString.Substring(returnStart, returnEnd - returnStart));

            return parsed;
        }
    }
}
