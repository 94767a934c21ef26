/*
 * Turns a record-level choice into equality conditions on the logged-in user's identifiers and
 * appends them to a list of filter strings supplied by the caller. Each method switches on the
 * same four level labels and reads the agency, division, department and user ids from
 * _InitLoginDatabaseObjects.Duser at call time, so Duser must be set before any call with a
 * matching label. Each condition is written as table.column=value. The methods differ only in how
 * columns are spelled and in which levels add which columns. Every method adds to and returns the
 * list instance it receives, so repeated calls accumulate conditions. A label outside the four
 * leaves the list unchanged.
 */
using Infrastructure;
using Model;
using System.Collections.Generic;

namespace ViewModel.MainRegion
{
    public class OptionLevel
    {
        /// <summary>
        /// 查询快捷命令过滤-记录单级别
        /// </summary>
        public static List<string> getLevelOptionForJiLu( List<string> options, string tableName, string levelName)
        {
            // Example: with tableName "t" and level "本站", two strings are appended,
            // "t.agency_id=<agency>" and "t.division_id=<division>". "本部门" adds department_id to
            // these, and "本用户" adds all four ids.
            switch (levelName)
            {
                case "本机构":
                    options.Add(tableName + ".agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    break;
                case "本部门":
                    options.Add(tableName + ".agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    options.Add(tableName + ".division_id=" + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    options.Add(tableName + ".department_id=" + _InitLoginDatabaseObjects.Duser.Department_id.ToString());
                    break;
                case "本站":
                    options.Add(tableName + ".agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    options.Add(tableName + ".division_id=" + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    break;
                case "本用户":
                    options.Add(tableName + ".agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    options.Add(tableName + ".division_id=" + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    options.Add(tableName + ".department_id=" + _InitLoginDatabaseObjects.Duser.Department_id.ToString());
                    // This is the only level that narrows to a single user, through duser_id taken
                    // from Duser.GetId.
                    options.Add(tableName + ".duser_id=" +_InitLoginDatabaseObjects.Duser.GetId);
                    break;
                default:
                    break;
            }
            return options;
        }
        //台帐的级别查找
        public static List<string> getLevelOptionForTaiZhang(List<string> options, string tableName, string levelName)
        {
            // Unlike the method above, "本部门" and "本站" share one case here, so no department
            // condition is ever added. Columns use the AgencyId/DivisionId spelling, while the
            // user column stays duser_id.
            switch (levelName)
            {
                case "本机构":
                    options.Add(tableName + ".AgencyId=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());

                    break;
                case "本部门":
                case "本站":
                    options.Add(tableName + ".AgencyId=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    options.Add(tableName + ".DivisionId=" + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    break;
                case "本用户":
                    options.Add(tableName + ".AgencyId=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    options.Add(tableName + ".DivisionId=" + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    options.Add(tableName + ".duser_id=" +_InitLoginDatabaseObjects.Duser.GetId);
                    break;
                default:
                    break;
            }
            return options;
        }
        //台帐的级别查找
        public static List<string> getLevelOptionForTaiZhangs(List<string> options, string tableName, string levelName)
        {
            // "本部门", "本站" and "本用户" all produce the same agency and division pair, spelled
            // Agency_id/Division_id. No department or user condition is added at any level.
            switch (levelName)
            {
                case "本机构":
                    options.Add(tableName + ".Agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());

                    break;
                case "本部门":
                case "本站":
                case "本用户":
                    options.Add(tableName + ".Agency_id=" + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    options.Add(tableName + ".Division_id=" + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    break;
                default:
                    
                    
                    break;
            }
            return options;
        }
        /// <summary>
        /// levelName comes before tableName here, the reverse of the other methods, so passing them
        /// in the wrong order quietly builds wrong strings. Conditions also carry spaces around the
        /// equals sign.
        /// </summary>
        public static List<string> getLevelOptionForData(List<string> options, string levelName, string tableName, string agencyIdField = "agency_id", string divisionIdField = "division_id", string departmentIdField = "department_id", string duserIdField = "duser_id")
        {
            switch (levelName)
            {
                case "本机构":
                    // A clause is added only when its field argument is non-blank and equals the
                    // default column name. Passing any other column name leaves that clause out
                    // rather than renaming it.
                    if (!StringHelper.IsNullOrWhiteSpace(agencyIdField)&&agencyIdField=="agency_id")
                    {
                        options.Add(tableName + "." + agencyIdField + " = " + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    }
                    break;
                case "本部门":  
                    if (!StringHelper.IsNullOrWhiteSpace(agencyIdField)&&agencyIdField=="agency_id")
                    {
                        options.Add(tableName + "." + agencyIdField + " = " + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(divisionIdField) && divisionIdField == "division_id")
                    {
                        options.Add(tableName + "." + divisionIdField + " = " + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(departmentIdField) && departmentIdField == "department_id")
                    {
                        options.Add(tableName + "." + departmentIdField + " = " + _InitLoginDatabaseObjects.Duser.Department_id.ToString());
                    }
                    break;
                case "本站":
                    if (!StringHelper.IsNullOrWhiteSpace(agencyIdField) && agencyIdField == "agency_id")
                    {
                        options.Add(tableName + "." + agencyIdField + " = " + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(divisionIdField) && divisionIdField == "division_id")
                    {
                        options.Add(tableName + "." + divisionIdField + " = " + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    }
                    break;
                // With all defaults, four clauses are appended: agency, division, department and
                // duser_id. The last value comes from Duser.GetId.
                case "本用户":
                    if (!StringHelper.IsNullOrWhiteSpace(agencyIdField) && agencyIdField == "agency_id")
                    {
                        options.Add(tableName + "." + agencyIdField + " = " + _InitLoginDatabaseObjects.Duser.Agency_id.ToString());
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(divisionIdField) && divisionIdField == "division_id")
                    {
                        options.Add(tableName + "." + divisionIdField + " = " + _InitLoginDatabaseObjects.Duser.Division_id.ToString());
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(departmentIdField) && departmentIdField == "department_id")
                    {
                        options.Add(tableName + "." + departmentIdField + " = " + _InitLoginDatabaseObjects.Duser.Department_id.ToString());
                    }
                    if (!StringHelper.IsNullOrWhiteSpace(duserIdField) && duserIdField == "duser_id")
                    {
                        options.Add(tableName + "." + duserIdField + " = " + _InitLoginDatabaseObjects.Duser.GetId.ToString());
                    }
                    break;
                default:
                    break;
            }
            return options;
        }
    }
}
