using System.Security.Cryptography;

using SBBaseClasses;
using SBPDF;
using SBSHA;
using SBStrUtils;
using SBMD;
using SBOfficeCommon;
using SBCompoundFile;
using SBUtils;
using SBX509;
using SBZip;
using SBXMLCore;
using SBOfficeXMLCore;
using SBOfficePackage;
using SBX509Encryption;

namespace SBOffice
{
public partial class __Global
{
}
}
