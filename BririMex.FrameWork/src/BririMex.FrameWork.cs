/*
 * Declares the shared enums for application kind, license kind and per-user or per-server
 * licensing, each ending with a Max member.
 */
using System.Reflection;
using System.Xml.Serialization;

namespace BririMex.FrameWork
{
	public enum AppType : short
	{	App=0,Module,MaxAppType }
    [XmlTypeAttribute(Namespace="http://www.licenses.example/LicenseSchema.xsd")]
	public enum LicenseType
	{	Unlimited,Limited,Request,Trial,MaxType}
	public enum LicensingType:short
	{	PerUser,PerServer,MaxLicType}
}
