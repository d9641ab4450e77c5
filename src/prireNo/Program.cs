/*
 * Starts the server process. It first handles one-shot maintenance switches that replace the
 * signing certificate, export or set the DPAPI-protected master key, or store an encrypted
 * database connection string in appsettings.json, and each of these switches exits the process.
 * Otherwise it makes sure a certificate and a master key exist, encrypts a plaintext connection
 * string in place, builds the host, initializes the database and runs. CreateHostBuilder serves
 * both the normal start and the master-key export, which builds the host only to resolve identity,
 * permission and database services. The rewrites parse appsettings.json with comments skipped and
 * write it back indented, so comments in that file are dropped. Those rewrites run before the host
 * reads configuration, so the host sees their result.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Hosting;
using Serilog;
using prireNo.Services.Certificate;
using prireNo.BackgroundWorkers;
using prireNo.BackgroundWorkers.HealthCheck;
using prireNo.BackgroundWorkers.AuditLogArchive;
using prireNo.BackgroundWorkers.TestEmail;
using prireNo.Services;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto;
using System.Text.Json.Nodes;
using Microsoft.Extensions.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Server.HttpSys;
using prireNo.Interfaces;
using prireNo.Services.TaskLogging;
using prireNo.Services.Deployment;
using prireNo.Services.TaskCancellation;
using prireNo.Services.Agent;
using Microsoft.EntityFrameworkCore;
using prireNo.Data.Models;
using Microsoft.Extensions.Logging.EventLog;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.EventSource;
using Microsoft.Extensions.DependencyInjection;
using prireNo.DataProtection;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Http;
using System.Net.Sockets;
using System.Net.Http;
using Environment = System.Environment;
using Task = System.Threading.Tasks.Task;

namespace prireNo
{
    /// <summary>
    /// Holds the process entry point, the console helpers used by the maintenance switches, and the
    /// host construction that both the switches and the normal start share.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// The switches are checked in a fixed order and each matched branch exits. If several are
        /// passed, only the first in this order runs. Arguments that match none fall through to
        /// normal startup.
        /// </summary>
        public static async Task Main(string[] args)
        {
            Startup.ConfigureBootstrapLogger();
            Log.Information(
                    "Starting pelvaRia Server version {Version}",
                    typeof(Program).Assembly.GetName().Version);

            // Created directly rather than through dependency injection because it is needed
            // before any host exists, both by -replace-certificate and by the certificate check
            // further down.
            var certificateService = new CertificateService();

            // Switches are matched by exact, case-sensitive element equality, so
            // "-Replace-Certificate" matches nothing and the server starts normally instead.
            if (args.Length > 0)
            {
                if (args.Contains("-replace-certificate"))
                {
                    Console.WriteLine("Generating a replacement certificate...");
                    // Generates and saves unconditionally, even when a working certificate is
                    // already in the store.
                    var newCert = certificateService.GenerateCertificate("pelvaRia Server");
                    certificateService.SaveCertificate(newCert);
                    Console.WriteLine("Replacement certificate generated.");
                    Console.WriteLine("New certificate thumbprint: " + newCert.Thumbprint);
                    Environment.Exit(0);
                }

                // Each failure below exits with its own code: 2 without a console, 8 for empty
                // input, 11 if the host cannot be built, 9 for bad credentials, 10 without the
                // role, 3 on a phrase mismatch, 4 for a missing or unreadable file, 6 for an empty
                // key, 7 if decryption fails. Once a database context exists, every outcome is
                // also audited.
                if (args.Contains("-get-master-key"))
                {
                    // The masked password prompt uses Console.ReadKey, which cannot read from
                    // piped or redirected input, so the check runs before any prompt is shown.
                    if (Console.IsInputRedirected)
                    {
                        Console.Error.WriteLine("ERROR: -get-master-key requires an interactive console.");
                        Console.Error.WriteLine("Run it directly from a command prompt, not through a pipe or scheduled task.");
                        Environment.Exit(2);
                    }

                    // The banner and all prompts go to stderr so that stdout carries nothing but
                    // the exported key.
                    Console.Error.WriteLine();
                    Console.Error.WriteLine("================================================================");
                    Console.Error.WriteLine(" WARNING: You are about to export the pelvaRia master key.");
                    Console.Error.WriteLine();
                    Console.Error.WriteLine(" Anyone with this key can decrypt every sensitive project");
                    Console.Error.WriteLine(" variable stored in the pelvaRia database.");
                    Console.Error.WriteLine();
                    Console.Error.WriteLine(" You will need pelvaRia SystemAdministrator credentials to");
                    Console.Error.WriteLine(" continue. Every attempt is recorded in the audit log.");
                    Console.Error.WriteLine("================================================================");
                    Console.Error.WriteLine();

                    Console.Error.Write("pelvaRia admin username: ");
                    // ReadLine returns null at end of input; the null-conditional Trim keeps that
                    // null, and the blank check below treats it like an empty name.
                    var username = Console.ReadLine()?.Trim();
                    if (string.IsNullOrWhiteSpace(username))
                    {
                        Console.Error.WriteLine("ERROR: Username is required.");
                        Environment.Exit(8);
                    }

                    Console.Error.Write("pelvaRia admin password: ");
                    // Whitespace-only passwords are rejected by the same check as empty ones.
                    var password = ReadPasswordMasked();
                    if (string.IsNullOrWhiteSpace(password))
                    {
                        Console.Error.WriteLine("ERROR: Password is required.");
                        Environment.Exit(8);
                    }

                    IHost cliHost = null;
                    try
                    {
                        // Build the host only to reach the identity services we need - do NOT call
                        // StartAsync(), so the HttpSys listeners and background workers never start.
                        cliHost = CreateHostBuilder(args).Build();
                    }
                    catch (Exception ex)
                    {
                        // Building runs the configuration delegates in CreateHostBuilder,
                        // including connection-string decryption, so failures there surface here
                        // as exit code 11.
                        Console.Error.WriteLine("ERROR: Failed to initialize pelvaRia services: " + ex.Message);
                        Console.Error.WriteLine("Make sure the database is reachable and appsettings.json is configured.");
                        Environment.Exit(11);
                        return;
                    }

                    // Disposing the host disposes its service provider; the scope declared inside
                    // is disposed first, at the end of this block.
                    using (cliHost)
                    {
                        // AddDbContext registers the context as scoped, so it and the other
                        // services are resolved from a scope rather than the root provider.
                        using var scope = cliHost.Services.CreateScope();
                        var userManager = scope.ServiceProvider.GetRequiredService<Microsoft.AspNetCore.Identity.UserManager<prireNo.Data.Models.ApplicationUser>>();
                        var permissionService = scope.ServiceProvider.GetRequiredService<prireNo.Services.Authorization.IPermissionService>();
                        var dbContext = scope.ServiceProvider.GetRequiredService<prireNo.Data.Models.pelvariaContext>();

                        var user = await userManager.FindByNameAsync(username);
                        // An unknown user and a wrong password give the same message and the same
                        // audit reason. The output does not reveal which one failed.
                        if (user == null || !await userManager.CheckPasswordAsync(user, password))
                        {
                            // The user id is null here even when the account exists and only the
                            // password was wrong, so the audit row carries just the typed name.
                            await WriteCliAuditLogAsync(dbContext, null, username, "MasterKeyExportDenied", "Invalid credentials");
                            Console.Error.WriteLine("ERROR: Invalid username or password.");
                            Environment.Exit(9);
                        }

                        // Checked only after the password succeeds, so this denial is audited with
                        // the real user id.
                        if (!await permissionService.IsSystemAdministratorAsync(user.Id))
                        {
                            await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExportDenied", "User does not have SystemAdministrator role");
                            Console.Error.WriteLine("ERROR: This account does not have the SystemAdministrator role.");
                            Environment.Exit(10);
                        }

                        Console.Error.Write("Type 'export master key' to confirm: ");
                        var confirmation = Console.ReadLine();
                        // The comparison is ordinal and exact: different case, extra spaces or end
                        // of input (null) all count as a mismatch.
                        if (!string.Equals(confirmation, "export master key", StringComparison.Ordinal))
                        {
                            await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExportDenied", "Challenge phrase mismatch");
                            Console.Error.WriteLine("Confirmation phrase did not match. Aborting.");
                            Environment.Exit(3);
                        }

                        // Read the master key from the on-disk appsettings.json. This reflects any edits made
                        // by -set-master-key without needing an IConfiguration rebuild in the CLI path.
                        var appSettingsPathForExport = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                        // Resolved against AppContext.BaseDirectory, the application's own folder,
                        // not the current working directory.
                        if (!File.Exists(appSettingsPathForExport))
                        {
                            await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExportFailed", "appsettings.json not found");
                            Console.Error.WriteLine("ERROR: appsettings.json not found at " + appSettingsPathForExport);
                            Environment.Exit(4);
                        }

                        string encryptedKey;
                        try
                        {
                            var jsonText = File.ReadAllText(appSettingsPathForExport);
                            var jsonObj = JsonNode.Parse(jsonText, documentOptions: new System.Text.Json.JsonDocumentOptions
                            {
                                CommentHandling = System.Text.Json.JsonCommentHandling.Skip
                            });
                            // A missing MasterKey gives null. A MasterKey that is a number or an
                            // object makes GetValue<string> throw, which the catch reports as a
                            // read failure with exit code 4.
                            encryptedKey = jsonObj?["MasterKey"]?.GetValue<string>();
                        }
                        catch (Exception ex)
                        {
                            await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExportFailed", "Failed to read appsettings.json: " + ex.Message);
                            Console.Error.WriteLine("ERROR: Failed to read appsettings.json: " + ex.Message);
                            Environment.Exit(4);
                            // Environment.Exit never returns, but the compiler cannot tell, so
                            // this return keeps encryptedKey definitely assigned on the paths
                            // below.
                            return;
                        }

                        // A missing property and an empty or blank string both end here with exit
                        // code 6.
                        if (string.IsNullOrWhiteSpace(encryptedKey))
                        {
                            await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExportFailed", "No master key configured");
                            Console.Error.WriteLine("ERROR: No master key configured in appsettings.json.");
                            Environment.Exit(6);
                        }

                        string plaintextKey;
                        try
                        {
                            // Any exception from decryption is recorded with its message and
                            // mapped to exit code 7.
                            plaintextKey = DataProtectionUtility.DecryptMasterKeyViaDPAPI(encryptedKey);
                        }
                        catch (Exception ex)
                        {
                            await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExportFailed", "DPAPI decryption failed: " + ex.Message);
                            Console.Error.WriteLine("ERROR: Failed to decrypt master key: " + ex.Message);
                            Console.Error.WriteLine("The ciphertext may have been encrypted on a different machine.");
                            Environment.Exit(7);
                            return;
                        }

                        // The success record is written before the key is printed. Because the
                        // audit writer swallows errors, an unreachable database does not stop the
                        // export.
                        await WriteCliAuditLogAsync(dbContext, user.Id, username, "MasterKeyExported", "Successful export via -get-master-key");

                        // Emit the plaintext key on stdout ONLY - no prefix, no trailing newline so it is clean
                        // to capture (e.g. $key = prireNo.exe -get-master-key).
                        Console.Out.Write(plaintextKey);
                        // Flushes so the key is fully written before Environment.Exit ends the
                        // process.
                        Console.Out.Flush();
                    }

                    // Reached only on success, after the using block has disposed the scope and
                    // the host.
                    Environment.Exit(0);
                }

                if (args.Contains("-set-master-key"))
                {
                    // Input is read as UTF-8 from stdin (piped by a scheduled task, or typed when run by hand).
                    // This keeps the raw plaintext off the command line, which would otherwise be visible to
                    // every process on the box.
                    Console.InputEncoding = System.Text.Encoding.UTF8;
                    // ReadToEnd blocks until end of input, so someone typing by hand must send
                    // end-of-file. Trim removes the newline that piping usually adds.
                    var masterKey = Console.In.ReadToEnd().Trim();

                    if (string.IsNullOrWhiteSpace(masterKey))
                    {
                        Console.Error.WriteLine("ERROR: No master key provided on stdin.");
                        Environment.Exit(2);
                    }

                    // The master key must be base64-encoded raw entropy. Anything
                    // else (e.g. a human passphrase) would still DPAPI-encrypt
                    // fine but Convert.FromBase64String would fail at startup.
                    byte[] keyBytes;
                    try
                    {
                        keyBytes = Convert.FromBase64String(masterKey);
                    }
                    catch (FormatException)
                    {
                        Console.Error.WriteLine("ERROR: Master key must be base64-encoded.");
                        Environment.Exit(3);
                        return;
                    }

                    // Example: 32 bytes is 11 base64 groups, 44 characters ending in one '=',
                    // which passes. A 24-character value decodes to 16 bytes and is rejected with
                    // exit code 3.
                    if (keyBytes.Length != 32)
                    {
                        Console.Error.WriteLine($"ERROR: Master key must decode to 32 bytes (AES-256); got {keyBytes.Length}.");
                        Environment.Exit(3);
                    }

                    var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                    if (!File.Exists(appSettingsPath))
                    {
                        Console.Error.WriteLine("ERROR: appsettings.json not found at " + appSettingsPath);
                        Environment.Exit(4);
                    }

                    try
                    {
                        // What gets protected is the UTF-8 of the base64 text, not the 32 decoded
                        // bytes, which matches the two generator paths below. LocalMachine scope
                        // with no extra entropy lets any account on the same machine unprotect the
                        // value.
                        var encryptedMasterKey = Convert.ToBase64String(
                            ProtectedData.Protect(
                                System.Text.Encoding.UTF8.GetBytes(masterKey),
                                null,
                                DataProtectionScope.LocalMachine
                            )
                        );

                        var appSettingsJson = File.ReadAllText(appSettingsPath);
                        var settingsObj = JsonNode.Parse(appSettingsJson, documentOptions: new System.Text.Json.JsonDocumentOptions
                        {
                            CommentHandling = System.Text.Json.JsonCommentHandling.Skip
                        });
                        // Replaces any existing MasterKey; the previous ciphertext is not kept
                        // anywhere.
                        settingsObj["MasterKey"] = encryptedMasterKey;
                        // The whole file is rewritten from the parsed tree, so all other settings
                        // survive but comments do not.
                        File.WriteAllText(appSettingsPath, settingsObj.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("ERROR: Failed to write encrypted master key: " + ex.Message);
                        // Any failure in protecting, parsing or writing, including a file whose
                        // root is not an object, ends with exit code 5.
                        Environment.Exit(5);
                    }

                    Console.Error.WriteLine("Master key encrypted and saved to appsettings.json.");
                    Environment.Exit(0);
                }

                if (args.Contains("-set-connection-string"))
                {
                    // The connection string is read as UTF-8 from stdin (piped by a scheduled task, or typed
                    // when run by hand). Keeping it off the command line keeps the plaintext out of process
                    // listings.
                    Console.InputEncoding = System.Text.Encoding.UTF8;
                    var connectionString = Console.In.ReadToEnd().Trim();

                    if (string.IsNullOrWhiteSpace(connectionString))
                    {
                        Console.Error.WriteLine("ERROR: No connection string provided on stdin.");
                        Environment.Exit(2);
                    }

                    // Reject anything that is not a recognizable Sql Server connection string before
                    // touching appsettings.json, rather than storing something the server cannot start from.
                    try
                    {
                        // DbConnectionStringBuilder parses generic key=value syntax with
                        // case-insensitive keys and throws on malformed input, which the catch
                        // maps to exit code 3.
                        var parsed = new System.Data.Common.DbConnectionStringBuilder
                        {
                            ConnectionString = connectionString
                        };
                        // Example: "Server=db1;Database=app" passes, while "Server=db1" has no
                        // database key and exits with code 3.
                        var hasServer = parsed.ContainsKey("Data Source") || parsed.ContainsKey("Server");
                        var hasDatabase = parsed.ContainsKey("Initial Catalog") || parsed.ContainsKey("Database");
                        if (!hasServer || !hasDatabase)
                        {
                            Console.Error.WriteLine("ERROR: Connection string must specify both a server and a database.");
                            // Environment.Exit terminates the process without throwing, so the
                            // catch below does not turn this into a second message.
                            Environment.Exit(3);
                        }
                    }
                    catch (Exception)
                    {
                        Console.Error.WriteLine("ERROR: Input is not a valid connection string.");
                        Environment.Exit(3);
                    }

                    var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                    if (!File.Exists(appSettingsPath))
                    {
                        Console.Error.WriteLine("ERROR: appsettings.json not found at " + appSettingsPath);
                        Environment.Exit(4);
                    }

                    try
                    {
                        var encryptedConnectionString = ConnectionStringProtection.Encrypt(connectionString);

                        var appSettingsJson = File.ReadAllText(appSettingsPath);
                        var settingsObj = JsonNode.Parse(appSettingsJson, documentOptions: new System.Text.Json.JsonDocumentOptions
                        {
                            CommentHandling = System.Text.Json.JsonCommentHandling.Skip
                        });
                        // Creates the section when it is absent so the nested assignment has an
                        // object to write into. If the section exists but is not an object, the
                        // assignment throws and is reported with exit code 5.
                        if (settingsObj["ConnectionStrings"] == null)
                        {
                            settingsObj["ConnectionStrings"] = new JsonObject();
                        }
                        // This is the entry that CreateHostBuilder reads through
                        // GetConnectionString("pelvaRia") and that the startup check below
                        // inspects.
                        settingsObj["ConnectionStrings"]["pelvaRia"] = encryptedConnectionString;
                        File.WriteAllText(appSettingsPath, settingsObj.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine("ERROR: Failed to write encrypted connection string: " + ex.Message);
                        Environment.Exit(5);
                    }

                    Console.Error.WriteLine("Connection string encrypted and saved to appsettings.json.");
                    Environment.Exit(0);
                }

                // Unlike -set-master-key, this switch does not look at any existing value and
                // overwrites MasterKey unconditionally.
                if (args.Contains("-generate-master-key"))
                {
                    // -print-plaintext has an effect only together with this switch.
                    var printPlaintext = args.Contains("-print-plaintext");

                    Console.Error.WriteLine("Generating master key...");
                    // The AES256 generator yields a 32-byte key, so the base64 text is 44
                    // characters and would also pass the length check in -set-master-key.
                    var keyGenerator = GeneratorUtilities.GetKeyGenerator("AES256");
                    var keyBytes = keyGenerator.GenerateKey();
                    var masterKey = Convert.ToBase64String(keyBytes);

                    var encryptedMasterKey = Convert.ToBase64String(
                        ProtectedData.Protect(
                            System.Text.Encoding.UTF8.GetBytes(masterKey),
                            null,
                            DataProtectionScope.LocalMachine
                        )
                    );
                    var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                    var appSettingsJson = File.ReadAllText(appSettingsPath);
                    var settingsObj = JsonNode.Parse(appSettingsJson, documentOptions: new System.Text.Json.JsonDocumentOptions
                    {
                        CommentHandling = System.Text.Json.JsonCommentHandling.Skip
                    });
                    settingsObj["MasterKey"] = encryptedMasterKey;
                    File.WriteAllText(appSettingsPath, settingsObj.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                    // The status line goes to stderr so that, with -print-plaintext, stdout holds
                    // only the key.
                    Console.Error.WriteLine("pelvaRia master key generated and saved to appsettings.json.");

                    if (printPlaintext)
                    {
                        Console.Error.WriteLine();
                        Console.Error.WriteLine("================================================================");
                        Console.Error.WriteLine(" The plaintext master key follows on stdout.");
                        Console.Error.WriteLine(" Store it ONLY in a trusted secrets manager, then delete any");
                        Console.Error.WriteLine(" temporary file or clipboard copy.");
                        Console.Error.WriteLine(" Without this key, encrypted sensitive variables cannot be");
                        Console.Error.WriteLine(" recovered if the DPAPI machine keys are lost.");
                        Console.Error.WriteLine("================================================================");
                        // Written without a prefix or trailing newline so it can be captured
                        // as-is.
                        Console.Out.Write(masterKey);
                        Console.Out.Flush();
                    }

                    Environment.Exit(0);
                }
            }

            // Normal start: from here on, the switches above have either exited or were not
            // present.
            var cert = certificateService.LoadCertificate("pelvaRia Server");

            if (cert == null)
            {
                // Reads the raw environment variable and compares it case-insensitively, because
                // the host's own environment setting does not exist yet at this point.
                var isDevEnvironment = string.Equals(
                    Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT"),
                    "Development",
                    StringComparison.OrdinalIgnoreCase);

                // Separates a certificate that exists but whose private key cannot be opened from
                // the case where no certificate exists at all.
                var existingCertWithInaccessibleKey = certificateService
                    .HasCertificateWithInaccessibleKey("pelvaRia Server");

                if (existingCertWithInaccessibleKey)
                {
                    // In development nothing is generated or saved, and startup continues without
                    // a loaded certificate.
                    if (isDevEnvironment)
                    {
                        Console.WriteLine("WARNING: Certificate private key is inaccessible (running as non-admin?).");
                        Console.WriteLine("Continuing with ephemeral signing keys for development.");
                    }
                    else
                    {
                        Console.WriteLine("WARNING: A certificate for 'pelvaRia Server' exists in the store but its private key");
                        Console.WriteLine("is inaccessible. This can happen after a hardware change (e.g. motherboard/TPM swap)");
                        Console.WriteLine("or OS reinstall. The existing certificate's key material may be unrecoverable.");
                        Console.WriteLine();
                        Console.WriteLine("If you have a backup of the DPAPI machine keys, restore them and restart.");
                        Console.WriteLine("Otherwise, a new certificate must be generated. Note: any tokens signed with the");
                        Console.WriteLine("old certificate will no longer be valid.");
                        Console.WriteLine();
                        Console.Write("Generate a new replacement certificate? (y/N): ");
                        // Only "y" or "Y" continues. Enter, any other text, or missing console
                        // input (ReadLine returning null) exits with code 1 and leaves the store
                        // untouched.
                        var response = Console.ReadLine()?.Trim();
                        if (!string.Equals(response, "y", StringComparison.OrdinalIgnoreCase))
                        {
                            Console.WriteLine("Exiting without changes. Resolve the private key issue and restart.");
                            Environment.Exit(1);
                        }

                        Console.WriteLine("pelvaRia Server will now create a self-signed certificate...");
                        var newCert = certificateService.GenerateCertificate("pelvaRia Server");
                        certificateService.SaveCertificate(newCert);
                        Console.WriteLine("pelvaRia Server certificate generated.");
                        Console.WriteLine("Certificate thumbprint: " + newCert.Thumbprint);
                    }
                }
                else
                {
                    // No certificate with this subject exists at all, so one is generated without
                    // asking.
                    Console.WriteLine("It looks like this is your first time starting pelvaRia Server.");
                    Console.WriteLine("pelvaRia Server will now create a self-signed certificate...");
                    var newCert = certificateService.GenerateCertificate("pelvaRia Server");
                    certificateService.SaveCertificate(newCert);
                    Console.WriteLine("pelvaRia Server certificate generated.");
                    Console.WriteLine("Certificate thumbprint: " + newCert.Thumbprint);
                }
            }

            // A null or empty result triggers the same generation as -generate-master-key, but
            // messages go to stdout and the key is never printed.
            var masterKeyRaw = prireNo.Services.ServerConfigurationService.GetServerMasterKey();
            if (string.IsNullOrEmpty(masterKeyRaw))
            {
                Console.WriteLine("It seems like this is your first time starting pelvaRia Server on this machine.");
                Console.WriteLine("pelvaRia Server will now proceed to generate the master key.");

                Console.WriteLine("Generating master key...");
                var keyGenerator = GeneratorUtilities.GetKeyGenerator("AES256");
                var keyBytes = keyGenerator.GenerateKey();
                var masterKey = Convert.ToBase64String(keyBytes);

                var encryptedMasterKey = Convert.ToBase64String(
                    ProtectedData.Protect(
                        System.Text.Encoding.UTF8.GetBytes(masterKey),
                        null,
                        DataProtectionScope.LocalMachine
                    )
                );
                var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                var appSettingsJson = File.ReadAllText(appSettingsPath);
                var settingsObj = JsonNode.Parse(appSettingsJson, documentOptions: new System.Text.Json.JsonDocumentOptions
                {
                    CommentHandling = System.Text.Json.JsonCommentHandling.Skip
                });
                settingsObj["MasterKey"] = encryptedMasterKey;
                File.WriteAllText(appSettingsPath, settingsObj.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                Console.WriteLine("pelvaRia master key generated and saved to appsettings.json.");
            }

            // Encrypt a plaintext connection string on disk once.
            try
            {
                // The whole block is guarded, so an unreadable file, an unexpected JSON shape or
                // an encryption error leaves the file unchanged and startup continues.
                var appSettingsPath = Path.Combine(AppContext.BaseDirectory, "appsettings.json");
                if (File.Exists(appSettingsPath))
                {
                    var jsonText = File.ReadAllText(appSettingsPath);
                    var jsonObj = JsonNode.Parse(jsonText, documentOptions: new System.Text.Json.JsonDocumentOptions
                    {
                        CommentHandling = System.Text.Json.JsonCommentHandling.Skip
                    });
                    // A missing section or entry gives null and skips the rewrite. A non-string
                    // value throws and lands in the warning below.
                    var connectionString = jsonObj?["ConnectionStrings"]?["pelvaRia"]?.GetValue<string>();
                    // The IsProtected test stops an already encrypted value from being encrypted a
                    // second time on later starts.
                    if (!string.IsNullOrWhiteSpace(connectionString)
                        && !prireNo.Services.ConnectionStringProtection.IsProtected(connectionString))
                    {
                        Console.WriteLine("Plaintext connection string detected; encrypting with DPAPI...");
                        var encryptedConnectionString = prireNo.Services.ConnectionStringProtection.Encrypt(connectionString);
                        // Only this entry changes; every other setting is written back from the
                        // parsed tree.
                        jsonObj["ConnectionStrings"]["pelvaRia"] = encryptedConnectionString;
                        File.WriteAllText(appSettingsPath, jsonObj.ToJsonString(new System.Text.Json.JsonSerializerOptions { WriteIndented = true }));
                        Console.WriteLine("Connection string encrypted and saved to appsettings.json.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("WARNING: Failed to encrypt database connection string: " + ex.Message);
                Console.WriteLine("The server will continue with the plaintext value already loaded.");
            }

            // Built after all file rewrites, so configuration loads the encrypted connection
            // string and CreateHostBuilder decrypts it in memory.
            var host = CreateHostBuilder(args).Build();

            // Runs to completion before RunAsync starts the web server and the hosted workers.
            Startup.InitializeDatabase(host.Services, host.Services.GetRequiredService<IConfiguration>());

            // Blocks until the host shuts down, whether from a console stop signal or a service
            // stop.
            await host.RunAsync();
        }

        /// <summary>
        /// Reads a password from the console with each character masked as '*'. Backspace deletes the
        /// previous character; Enter ends input. The mask is written to stderr so stdout stays clean.
        /// </summary>
        private static string ReadPasswordMasked()
        {
            // Holds the typed characters; nothing is echoed except the masking stars.
            var sb = new System.Text.StringBuilder();
            while (true)
            {
                // intercept: true stops the console from echoing the real character.
                var key = Console.ReadKey(intercept: true);
                if (key.Key == ConsoleKey.Enter)
                {
                    Console.Error.WriteLine();
                    return sb.ToString();
                }
                if (key.Key == ConsoleKey.Backspace)
                {
                    // Backspace on an empty buffer is ignored, so no stars are erased that were
                    // never written.
                    if (sb.Length > 0)
                    {
                        sb.Length--;
                        // Moves the cursor back, overwrites the star with a space, then moves back
                        // again.
                        Console.Error.Write("\b \b");
                    }
                    continue;
                }
                // Skips Tab, Escape and keys such as the arrows, whose KeyChar is '\0', so they
                // never enter the password.
                if (char.IsControl(key.KeyChar)) continue;
                sb.Append(key.KeyChar);
                Console.Error.Write('*');
            }
        }

        /// <summary>
        /// Best-effort audit-log writer for the CLI path. Writes directly through the DbContext.
        /// Never throws: if the database is unreachable the caller still proceeds.
        /// </summary>
        private static async Task WriteCliAuditLogAsync(
            prireNo.Data.Models.pelvariaContext dbContext,
            string? userId,
            string? userName,
            string action,
            string reason)
        {
            try
            {
                // Produces JSON such as {"reason":"Invalid
                // credentials","source":"CLI","machine":…,"osUser":…}, naming the machine and the
                // operating-system account that ran the command.
                var details = System.Text.Json.JsonSerializer.Serialize(new
                {
                    reason = reason,
                    source = "CLI",
                    machine = Environment.MachineName,
                    osUser = Environment.UserName
                });

                // Every row from this path has EntityType "MasterKey" and IpAddress "(local)",
                // which sets it apart from rows written by web requests.
                dbContext.AuditLog.Add(new AuditLogEntry
                {
                    Timestamp = DateTimeOffset.UtcNow,
                    UserId = userId,
                    UserName = userName,
                    Action = action,
                    EntityType = "MasterKey",
                    EntityId = null,
                    EntityName = null,
                    Details = details,
                    IpAddress = "(local)"
                });
                // Any failure here, including an unreachable database, is swallowed by the empty
                // catch, so the caller's exit code is never affected.
                await dbContext.SaveChangesAsync();
            }
            catch
            {
                // best-effort only
            }
        }

        /// <summary>
        /// Building the returned builder reads configuration and registers services but starts
        /// nothing; listeners and workers start only when the host is run.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            // The default builder already loads appsettings.json, the environment-specific file,
            // environment variables and command-line arguments.
            var builder = Host.CreateDefaultBuilder(args)
                    .ConfigureAppConfiguration((ctx, builder) =>
                    {
                        // Added last, so its values override appsettings.json, environment
                        // variables and command-line arguments alike.
                        builder.AddJsonFile("appsettings.Local.json", optional: true, reloadOnChange: true);

                        // Builds a temporary configuration from the sources so far, only to read
                        // the stored connection string.
                        var config = builder.Build();
                        var cs = config.GetConnectionString("pelvaRia");
                        // When the value is protected, the decrypted text is added as the last,
                        // in-memory source. It overrides the encrypted entry for every later
                        // reader, including AddDbContext, and is never written back to disk.
                        if (ConnectionStringProtection.IsProtected(cs))
                        {
                            var plain = ConnectionStringProtection.Decrypt(cs!);
                            builder.AddInMemoryCollection(new Dictionary<string, string?>
                            {
                                ["ConnectionStrings:pelvaRia"] = plain
                            });
                        }
                    })
                    .ConfigureServices((HostBuilderContext context, IServiceCollection services) =>
                    {
                        services.Configure<EventLogSettings>(config =>
                            {
                                config.LogName = "pelvaRia Server API Service";
                                config.SourceName = "pelvaRia Server API Service Source";
                            });
                            // Only X-Forwarded-For and X-Forwarded-Proto are accepted; forwarded
                            // host values are not part of this set.
                            services.Configure<ForwardedHeadersOptions>(options =>
                            {
                                options.ForwardedHeaders =
                                    ForwardedHeaders.XForwardedFor |
                                    ForwardedHeaders.XForwardedProto;
                            });

                        // Applies the Windows service lifetime only when the process runs as a
                        // service; from a console it has no effect.
                        services.AddWindowsService(options =>
                        {
                            options.ServiceName = "pelvaRia Server";
                        });
                        // Hosted services start in registration order when the host runs, so none
                        // of them start on the -get-master-key path, which never runs the host.
                        services.AddHostedService<Worker>();
                        services.AddHostedService<HealthCheckWorker>();
                        services.AddHostedService<AuditLogArchiveWorker>();
                        services.AddHostedService<TestEmailWorker>();
                        // These singletons live for the whole process, while the access-token
                        // service registered below is created once per scope.
                        services.AddSingleton<ITaskLoggingService, TaskLoggingService>();
                        services.AddSingleton<IDeploymentService, DeploymentService>();
                        services.AddSingleton<IAgentService, AgentService>();
                        services.AddSingleton<prireNo.Services.TaskCancellation.ITaskCancellationService, prireNo.Services.TaskCancellation.TaskCancellationService>();
                        services.AddSingleton<prireNo.Services.Deployment.ServerPowerShellRunner>();
                        services.AddSingleton<prireNo.Services.Deployment.ServerHttpRequestService>();
                        // The handler is built when the factory creates it, so
                        // AllowInternalTargets is read then and a change takes effect only once
                        // the factory rotates the handler.
                        services.AddHttpClient("prireNoHttpStep")
                            .ConfigurePrimaryHttpMessageHandler(sp =>
                            {
                                var cfg = sp.GetRequiredService<IConfiguration>();
                                // Defaults to false when the setting is missing, which turns the
                                // address filter on.
                                var allowInternal = cfg.GetValue<bool>("HttpStep:AllowInternalTargets", false);
                                // Redirect responses are returned to the caller instead of being
                                // followed.
                                return new SocketsHttpHandler
                                {
                                    AllowAutoRedirect = false,
                                    ConnectCallback = async (ctx, ct) =>
                                    {
                                        // Resolve ONCE, filter, then connect by IP. Prevents DNS-rebinding
                                        // TOCTOU: the SSRF check and the actual connection can no longer
                                        // observe different DNS answers for the same hostname.
                                        var addrs = await System.Net.Dns.GetHostAddressesAsync(ctx.DnsEndPoint.Host, ct);
                                        // Example: if a name resolves to two addresses and
                                        // IsDisallowedAddress rejects one, the connection is
                                        // attempted only to the other; if it rejects both, the
                                        // exception below is thrown.
                                        var allowed = allowInternal
                                            ? addrs
                                            : addrs.Where(ip => !prireNo.Services.Deployment.UrlSafetyValidator.IsDisallowedAddress(ip)).ToArray();

                                        if (allowed.Length == 0)
                                        {
                                            throw new System.Net.Http.HttpRequestException(
                                                "HTTP request target resolves only to blocked IP ranges (loopback, private, " +
                                                "link-local, or cloud metadata). Set HttpStep:AllowInternalTargets = true to allow.");
                                        }

                                        // Connect by IP. The Host: header and SNI remain the original
                                        // DnsEndPoint.Host, so virtual hosting and TLS cert validation
                                        // both still see the hostname the user supplied.
                                        var socket = new System.Net.Sockets.Socket(
                                            System.Net.Sockets.SocketType.Stream,
                                            System.Net.Sockets.ProtocolType.Tcp)
                                        {
                                            NoDelay = true
                                        };
                                        try
                                        {
                                            // The two-argument Socket constructor creates a
                                            // dual-mode socket where IPv6 is available, so IPv4
                                            // and IPv6 entries can both be tried. ConnectAsync
                                            // tries the addresses in order until one succeeds.
                                            await socket.ConnectAsync(allowed, ctx.DnsEndPoint.Port, ct);
                                            // ownsSocket: true makes disposing the stream close
                                            // the socket; on a failed connect the catch disposes
                                            // it instead.
                                            return new System.Net.Sockets.NetworkStream(socket, ownsSocket: true);
                                        }
                                        catch
                                        {
                                            socket.Dispose();
                                            throw;
                                        }
                                    }
                                };
                            });

                        services.AddScoped<prireNo.Services.AccessToken.IAccessTokenService, prireNo.Services.AccessToken.AccessTokenService>();
                        services.AddHttpContextAccessor();
                        // Compression over HTTPS is off by default and is switched on here.
                        services.AddResponseCompression(options =>
                            {
                                options.EnableForHttps = true;
                            });
                        services.AddDbContext<prireNo.Data.Models.pelvariaContext>(options =>
                        {
                            // context.Configuration already includes the decrypted in-memory
                            // override, so the context receives plaintext.
                            options.UseSqlServer(context.Configuration.GetConnectionString("pelvaRia"));
                        });
                    })
                    .ConfigureWebHostDefaults(webBuilder =>
                    {
                        // HttpSys is used only on Windows; on other systems the web host defaults
                        // to Kestrel.
                        if (OperatingSystem.IsWindows()) webBuilder.UseHttpSys(options =>
                            {
                                // Schemes = None keeps HttpSys from interpreting the Authorization
                                // header itself (Negotiate/NTLM/Kerberos); authentication is left
                                // to the application pipeline.
                                options.Authentication.Schemes = AuthenticationSchemes.None;
                                // Paired with Schemes = None, requests without credentials are
                                // admitted, and every access decision is left to the application
                                // pipeline.
                                options.Authentication.AllowAnonymous = true;
                                // A separate configuration built from the two files alone,
                                // resolved from the application folder. Environment variables and
                                // command-line values do not affect the bind list, and a missing
                                // appsettings.json throws here.
                                var configuration = new ConfigurationBuilder()
                                .AddJsonFile("appsettings.json", optional: false)
                                .AddJsonFile("appsettings.Local.json", optional: true)
                                .Build();
                                //Configure HttpSys. We need to allow anonymous so browsers can talk to the server.
                                //This shouldn't be a security concern here because all of the method handlers
                                //require authentication so this will only anonymously grant acces to things like
                                //the stylesheets and images.
                                options.ClientCertificateMethod = ClientCertificateMethod.NoCertificate;

                                //Get Bind Urls from settings.
                                var bindingUrls = new List<Uri>();
                                // An absent section makes Get return null, which leaves the empty
                                // list and adds no configured prefixes.
                                bindingUrls = configuration.GetSection("BindToUrlPrefixes").Get<List<Uri>>() ?? bindingUrls;
                                foreach (var uri in bindingUrls)
                                {
                                    options.UrlPrefixes.Add(uri.ToString());
                                }

                                //Get IPv4 IP Addresses Host is Bound to
                                var localaddrs = System.Net.Dns.GetHostAddresses(System.Net.Dns.GetHostName()).Where(x => x.AddressFamily == AddressFamily.InterNetwork).ToList();
                                // Loopback is added so local clients can reach the server even
                                // when host-name resolution returns no IPv4 address.
                                localaddrs.Add(System.Net.IPAddress.Loopback);

                                //Bind every IP Address to default http and https ports.
                                foreach (var bindingAddress in localaddrs)
                                {
                                    options.UrlPrefixes.Add($"http://{bindingAddress.ToString()}:80");
                                    options.UrlPrefixes.Add($"https://{bindingAddress.ToString()}:443");
                                }

                            });
                        // Middleware, authentication and endpoints are configured by Startup.
                        webBuilder.UseStartup<Startup>();
                    });
            // Sets the service name on the host builder as well, next to the name given through
            // AddWindowsService above.
            builder.UseWindowsService(options =>
            {
                options.ServiceName = "pelvaRia Server";
            });
            return builder;
        }
    }
}
