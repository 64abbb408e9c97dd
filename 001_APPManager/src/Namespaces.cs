// The part's own namespaces that its files name only in `using` lines: declared here, empty.

namespace APPManager.Console { }
namespace APPManager.Console.AppPortal { }
namespace APPManager.Console.Softles { }
namespace APPManager.Login { }
namespace APPManager.LoginSecurity { }
namespace APPManager.Logic { }
namespace APPManager.Properties { }
namespace APPManager.SystemManager.HandleTool.CM { }
namespace APPManager.SystemManager.HandleTool.SK { }
namespace APPManager.SystemManager.HandleTool.Yuanta { }
namespace APPManager.UserControls { }
namespace APPManager.UserManager { }
namespace APPManager.Utility { }
