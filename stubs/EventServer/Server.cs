// Stand-in for the MeetMe event server behind Constants.MainURL: one address,
// /data_api.aspx?action=meetme&proc=..., answering each proc the app calls. Each token is read
// against the server's clock, which the setting ClockOffsetMinutes moves.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EventServer
{
    public static class Server
    {
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            builder.Services.AddSingleton<Store>();
            WebApplication app = builder.Build();
            app.MapMethods("/data_api.aspx", new[] { "GET", "POST", "DELETE" }, async (HttpContext http, Store store) =>
            {
                IQueryCollection query = http.Request.Query;
                string proc = query["proc"];
                if (query["action"] != "meetme")
                    return Results.NotFound();
                if (proc == "deletemeeting" || proc == "deleteAcquaintance")
                {
                    lock (store)
                        return Results.Text(proc == "deletemeeting" ? store.DeleteMeeting(query["id"]) : store.DeleteAcquaintance(query["id"]));
                }

                string[] token;
                try
                {
                    DateTime now = DateTime.UtcNow.AddMinutes(app.Configuration.GetValue<double>("ClockOffsetMinutes"));
                    token = Token.Read(query["token"].Count > 0 ? query["token"] : query["userid"], now);
                }
                catch (Exception)
                {
                    return Results.BadRequest("invalid token");
                }
                if (token == null)
                    return Results.Text("token expired!");
                string me = token[0];
                string body = await new StreamReader(http.Request.Body).ReadToEndAsync();

                lock (store)
                {
                    switch (proc)
                    {
                        case "login": return Results.Text(store.Login(me, token.Length > 2 ? token[1] : null));
                        case "getcongresses": return Json(store.ActiveEvents(me).ConvertAll(e => new { e.congressid, e.congname, e.venue, e.city }));
                        case "meet": return Results.Text(store.Meet(me, query["mid"], query["cid"]));
                        case "getuser": return Json(store.Shared(query["mid"], query["cid"]));
                        case "prefs": return Results.Text(store.SetMask(me, query["info"]));
                        case "getvenues": return Json(store.MeetingsOf(me));
                        case "setmeeting": return Results.Text(store.AddMeeting(me, query["secondid"], JObject.Parse(body)));
                        case "getUser": return Json(store.AcquaintancesOf(me));
                        case "setAcquaintance": return Results.Text(store.AddAcquaintance(me, JObject.Parse(body)));
                        default: return Results.NotFound();
                    }
                }
            });
            return app;
        }

        static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");
    }
}
