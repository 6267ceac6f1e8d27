using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

// 어셈블리의 일반 정보는 다음 특성 집합에 의해 제어됩니다.
// 어셈블리와 관련된 정보를 수정하려면
// 특성 값을 변경하십시오.
[assembly: AssemblyTitle("OZDatabaseHandler")]
[assembly: AssemblyDescription("")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyCompany("")]
[assembly: AssemblyProduct("OZDatabaseHandler")]
[assembly: AssemblyCopyright("jaltalin company")]

// ComVisible을 false로 설정하면 이 어셈블리 내의 형식은 COM 구성 요소에 표시되지 않습니다.
// COM에서 이 어셈블리 내의 형식에 액세스하려면
// 해당 형식에 대해 ComVisible 특성을 true로 설정하십시오.
[assembly: ComVisible(false)]

// 이 프로젝트가 COM에 노출되는 경우 다음 GUID는 typelib의 ID를 나타냅니다.
[assembly: Guid("e92e0364-5866-45e3-844a-8c93aeb5fc57")]

// 어셈블리의 버전 정보는 다음 네 개의 값으로 구성됩니다.
//
//      주 버전
//      부 버전 
//      빌드 번호
//      수정 버전
//
[assembly: AssemblyVersion("1.2.0.0")]
[assembly: AssemblyFileVersion("1.2.0.0")]
