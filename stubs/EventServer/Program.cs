// Stand-in for the MeetMe event server: serves /data_api.aspx?action=meetme&proc=... on the
// address given with --urls (for example --urls http://127.0.0.1:5080).
EventServer.Server.Build(args).Run();
