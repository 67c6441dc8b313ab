namespace VALNEVIK.Huxley.UI.API.Enums.KnowledgeBase
{
}
