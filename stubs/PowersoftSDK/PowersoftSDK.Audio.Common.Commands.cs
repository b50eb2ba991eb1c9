// Stand-in for the vendor SDK namespace PowersoftSDK.Audio.Common.Commands (commands to the amplifier), which can't be had: only the members this project calls.
using PowersoftSDK.Network;

namespace PowersoftSDK.Audio.Common.Commands;

public interface IBaseSetCommand
{
    object Value { get; }
}

public class LoginCommand : Command
{
    public LoginCommand(string userName, string password, object token)
    {
        UserName = userName;
        Password = password;
        Token = token;
    }

    public string UserName { get; }
    public string Password { get; }
    public object Token { get; }
}

// A command sent after a login, as one.
public class LoginConditionedCommand : BaseAggregatedCommand
{
    public LoginConditionedCommand(LoginCommand login, Command command) : base(new[] { login, command })
    {
        Login = login;
        Command = command;
    }

    public LoginCommand Login { get; }
    public Command Command { get; }
}

public class SetStringValue : Command
{
    public SetStringValue(string value, string path)
    {
        Value = value;
        Path = path;
    }

    public string Value { get; }
    public string Path { get; }
}

public class GetMacAddressCommand : Command
{
}
