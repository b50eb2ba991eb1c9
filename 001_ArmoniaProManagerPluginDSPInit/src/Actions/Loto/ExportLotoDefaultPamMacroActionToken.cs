namespace ArmoniaProManager.Plugin.DSPInit.Actions.Loto
{
}
