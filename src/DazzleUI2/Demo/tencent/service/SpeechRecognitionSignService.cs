/*
 * Builds a request's query URL: httpUrl, then AppId, then a '?' query. Request fields go into a
 * TMap, which keeps keys sorted and drops null values, and extension parameters are merged into
 * the same map. The result is copied into a Dictionary for SignHelper.createUrl, which also drops
 * blank values. Because seq and end are in the query, every chunk gets a different URL.
 */
using DazzleUI2.Demo.tencent.help;
using DazzleUI2.Demo.tencent.model;
using System;
using System.Collections.Generic;

namespace DazzleUI2.Demo.tencent.service
{
    class SpeechRecognitionSignService
    {
        /// <summary>
        /// 通过HTTP
        /// </summary>
        /// <param name="asrConfig"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        public string signWsUrl(AsrConfig asrConfig, AsrRequest request)
        {
            String paramValue = SignHelper.createUrl(getWsParams(asrConfig, request));

            // No separator is added after AppId, so the path ends in AppId's digits followed
            // directly by the query's '?'.
            return asrConfig.httpUrl + asrConfig.AppId + paramValue;
        }


        /**
	 * 合并请求参数与扩展参数
	 * asrConfig 计算签名的密钥对
	 * asrRequest 语音请求参数
	 */
        private IDictionary<String, Object> getWsParams(AsrConfig asrConfig, AsrRequest request)
        {
            TMap<String, Object> paramMap = getRequestParamMap(asrConfig, request);
            // Extensions go through TMap.put: a key that repeats a built-in parameter such as
            // "seq" makes Add throw ArgumentException, and null extension values are skipped.
            if (request.ExtendsParam != null)
            {
                //对扩展参数按key排序
                foreach (var item in request.ExtendsParam)
                {
                    paramMap.put(item.Key, item.Value);
                }
            }
            // Keys become their ToString form to fit createUrl's IDictionary<string, object>
            // parameter.
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            foreach (var item in paramMap)
            {
                dictionary.Add(item.Key.ToString(), item.Value);
            }
            return dictionary;
        }

        /**
        * 取 asrRequest 相关的参数
        * @param asrConfig
        * @param asrRequest
        * @return
        */
        private TMap<String, object> getRequestParamMap(AsrConfig asrConfig, AsrRequest request)
        {
            // Numeric fields are always present because boxed values are never null. A 0 is
            // written as "0" since createUrl drops only blank strings, while null strings such as
            // hotword_id are left out here.
            TMap<String, object> paramMap = new TMap<String, object>();
            paramMap.put("secretid", asrConfig.secretId);
            paramMap.put("projectid", request.projectId);
            paramMap.put("sub_service_type", request.subServiceType);
            paramMap.put("engine_model_type", request.engineModelType);
            paramMap.put("res_type", request.resType);
            paramMap.put("result_text_format", request.resultTextFormat);
            
            paramMap.put("voice_id", request.voiceId);

            paramMap.put("timeout", request.timeout);
            paramMap.put("source", request.source);
            paramMap.put("voice_format", request.voiceFormat);
            paramMap.put("timestamp", request.timestamp);
            paramMap.put("expired", request.expired);
          
           paramMap.put("nonce", request.nonce);
            paramMap.put("needvad", request.needVad);
            paramMap.put("hotword_id", request.hotWordId);
            paramMap.put("filter_dirty", request.filterDirty);
            paramMap.put("filter_modal", request.filterModal);
            paramMap.put("filter_punc", request.filterPunc);
           paramMap.put("convert_num_mode", request.convertNumMode);
            paramMap.put("word_info", request.wordInfo);
            paramMap.put("vad_silence_time", request.vadSilenceTime);
            // seq and end change per chunk; HttpUtilTencent.HttpPost sets them before this map is
            // built.
            paramMap.put("seq", request.seq);
            paramMap.put("end", request.end);
            return paramMap;
        }
    }
}
