// Stand-in for the two servers the game talks to, listening where --urls says (README: http://127.0.0.1:5080).
// The ad server: /ad/{id} answers a banner, /banner.png is a blank PNG, /event/{session} answers 200.
// The licence and purchase server: every other path answers 403. It always refuses, so no licence,
// purchase or membership is ever granted. Each request is printed: method, path and query, the form field data.
WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
WebApplication app = builder.Build();
byte[] banner = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

app.Use(async (context, next) => {
	HttpRequest request = context.Request;
	string data = request.HasFormContentType ? (await request.ReadFormAsync())["data"] : "";
	Console.WriteLine(request.Method + " " + request.Path + request.QueryString + " " + data);
	await next();
});

string Own (HttpContext context) => "http://" + context.Connection.LocalIpAddress + ":" + context.Connection.LocalPort + "/";

app.Map("/ad/{id}", (HttpContext context) => Results.Json(new {
	link_url = Own(context),
	image_url = Own(context) + "banner.png",
	session = Guid.NewGuid().ToString("N"),
	type = "fullscreen"
}));
app.MapGet("/banner.png", () => Results.File(banner, "image/png"));
app.MapGet("/event/{session}", () => Results.Ok());
app.MapFallback(() => Results.StatusCode(403));

app.Run();
