namespace VALNEVIK.Huxley.RF.API.Events.Base
{
}
