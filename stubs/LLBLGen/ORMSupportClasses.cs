// Stand-in for the third-party object-relational mapping library's support namespace, which no
// registry here serves; the company file store takes its place, so nothing of it is used.
namespace SD.LLBLGen.Pro.ORMSupportClasses
{
}
