// Stand-in for an external OpenID Connect identity provider (the sign-in service the server's "ExternalOidc" scheme
// talks to), which this machine lacks. It serves the discovery document, an authorize endpoint that signs in the one
// configured user at once (no login page), a token endpoint that swaps the code (with its PKCE verifier and the client
// secret) for an RS256-signed id_token, and the JWKS with its signing key. State lives in memory only.
// Settings (command line or environment): --urls, --ClientId, --ClientSecret, --UserName, --Email, --DisplayName.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace pelvaRia.Oidc;

public static class OidcProvider
{
    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var settings = app.Configuration;
        var key = RSA.Create(2048);
        var keyId = Convert.ToHexString(RandomNumberGenerator.GetBytes(8));
        var codes = new ConcurrentDictionary<string, (string ClientId, string RedirectUri, string? Nonce, string? Challenge)>();
        string Issuer(HttpRequest request) => $"{request.Scheme}://{request.Host}";

        app.MapGet("/.well-known/openid-configuration", (HttpRequest request) => Results.Json(new Dictionary<string, object>
        {
            ["issuer"] = Issuer(request),
            ["authorization_endpoint"] = Issuer(request) + "/authorize",
            ["token_endpoint"] = Issuer(request) + "/token",
            ["jwks_uri"] = Issuer(request) + "/jwks"
        }));

        app.MapGet("/jwks", () =>
        {
            var parameters = key.ExportParameters(false);
            return Results.Json(new { keys = new[] { new { kty = "RSA", use = "sig", alg = "RS256", kid = keyId, n = Base64Url(parameters.Modulus!), e = Base64Url(parameters.Exponent!) } } });
        });

        // Signs in the configured user straight away and returns the code to the client's redirect URI.
        app.MapGet("/authorize", (HttpRequest request) =>
        {
            var query = request.Query;
            string clientId = query["client_id"].ToString(), redirectUri = query["redirect_uri"].ToString();
            if (clientId != settings["ClientId"] || query["response_type"] != "code" || !Uri.IsWellFormedUriString(redirectUri, UriKind.Absolute))
            {
                return Results.BadRequest(new { error = "invalid_request", error_description = "unknown client_id, response_type other than 'code' or no redirect_uri" });
            }
            var code = Base64Url(RandomNumberGenerator.GetBytes(24));
            codes[code] = (clientId, redirectUri, query["nonce"].FirstOrDefault(), query["code_challenge"].FirstOrDefault());
            var state = query["state"].ToString();
            var form = $"<html><body onload=\"document.forms[0].submit()\"><form method=\"post\" action=\"{WebUtility.HtmlEncode(redirectUri)}\">"
                + $"<input type=\"hidden\" name=\"code\" value=\"{code}\"/><input type=\"hidden\" name=\"state\" value=\"{WebUtility.HtmlEncode(state)}\"/>"
                + "</form></body></html>";
            return Results.Content(form, "text/html");
        });

        app.MapPost("/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            if (form["grant_type"] != "authorization_code" || !codes.TryRemove(form["code"].ToString(), out var grant)
                || form["client_id"] != grant.ClientId || form["client_secret"] != settings["ClientSecret"] || form["redirect_uri"] != grant.RedirectUri
                || (grant.Challenge != null && Base64Url(SHA256.HashData(Encoding.ASCII.GetBytes(form["code_verifier"].ToString()))) != grant.Challenge))
            {
                return Results.BadRequest(new { error = "invalid_grant" });
            }
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var claims = new Dictionary<string, object?>
            {
                ["iss"] = Issuer(request), ["sub"] = settings["UserName"], ["aud"] = grant.ClientId, ["iat"] = now, ["exp"] = now + 300,
                ["nonce"] = grant.Nonce, ["name"] = settings["UserName"], ["given_name"] = settings["DisplayName"], ["email"] = settings["Email"]
            };
            var unsigned = Base64Url(JsonSerializer.SerializeToUtf8Bytes(new { alg = "RS256", typ = "JWT", kid = keyId })) + "."
                + Base64Url(JsonSerializer.SerializeToUtf8Bytes(claims.Where(c => c.Value != null).ToDictionary()));
            var signature = key.SignData(Encoding.ASCII.GetBytes(unsigned), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Results.Json(new { access_token = Base64Url(RandomNumberGenerator.GetBytes(24)), token_type = "Bearer", expires_in = 300, id_token = unsigned + "." + Base64Url(signature) });
        });

        return app;
    }

    private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
