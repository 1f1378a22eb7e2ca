/// <summary>
/// Top-level key names of server replies; ServerResponse and LoginResponse spell several of them as
/// literals instead.
/// </summary>
public class ResponseKeys {
    public const string HOST = "host";
    public const string SERVER_INFO = "serverInfo";
    public static string SLOTS = "slots";
    public const string LEVEL_RANGE = "levelRange";
    public const string RESPONSE = "response";
    public const string COMMANDS = "commands";
    public const string STATUS = "status";
}
