// Stand-in for Baidu's audio file transcription (aip.baidubce.com), for tests only. It hands a
// token to any client and, creating no tasks, reports every queried task as failed.
using Newtonsoft.Json.Linq;

namespace StandInServers
{
    public partial class StandInServer
    {
        private Reply Baidu(Call c)
        {
            if (c.Path == "/oauth/2.0/token")
            {
                return Json(new JObject { { "access_token", "standin-baidu-token" } });
            }
            JArray tasks = new JArray();
            foreach (JToken id in (JArray)JObject.Parse(c.Text())["task_ids"])
            {
                tasks.Add(new JObject { { "task_id", id }, { "task_status", "Failure" } });
            }
            return Json(new JObject { { "tasks_info", tasks } });
        }
    }
}
