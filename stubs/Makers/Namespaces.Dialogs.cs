// Stand-in for the namespaces of the maker's libraries that SurveyReportForm imports without calling
// anything in them (EBarimt_Staffs, FOnlineFileStaffs, FQPay_staffs): each holds only this internal mark,
// so the import resolves; the members other pieces call are in the other files of this project.
namespace EBarimt_Staffs { internal static class SurveyImportMark { } }
namespace FOnlineFileStaffs { internal static class SurveyImportMark { } }
namespace FQPay_staffs { internal static class SurveyImportMark { } }
