/*
 * Builds parameterized SQL for the Projects table, where each row is keyed by a unique project
 * name and holds JSON text, a state number and a contract version. Fixed statements are formatted
 * once in the constructor. Two of them keep a literal {0} slot that a second string.Format fills
 * with a state condition at call time. Queries over a list of states add one numbered parameter
 * per state, State0, State1 and so on. State changes are guarded in SQL, so an update only touches
 * a row whose current state may move to the target.
 */
using System.Collections.Generic;

namespace Siemens.Automation.Multiuser.Server.DataAccess
{
    internal class ProjectQueryProvider : IProjectQueryProvider
    {
        /// <summary>
        /// Maps each project column to its database name, used both in the SQL text and as
        /// parameter names.
        /// </summary>
        private class ProjectTableMetadata
        {
            internal string TableName
            {
                get { return "Projects"; }
            }

            internal Dictionary<ProjectColumn, string> Columns { get; private set; }

            public ProjectTableMetadata()
            {
                Columns = new Dictionary<ProjectColumn, string>();
                Columns[ProjectColumn.ProjectName] = "ProjectName";
                Columns[ProjectColumn.Json] = "Json";
                Columns[ProjectColumn.State] = "State";
                Columns[ProjectColumn.ProjectContractVersion] = "ProjectContractVersion";
            }
        }

        private readonly ProjectTableMetadata m_Metadata;
        private readonly string m_GetProjectsSql;
        private readonly string m_GetProjectInfosSql;
        private readonly string m_UpdateProjectSql;
        private readonly string m_DeleteProjectSql;
        private readonly string m_CreateProjectSql;
        private readonly string m_GetProjectInfoSql;
        private readonly string m_CreateProjectTableSql;
        private readonly string m_UpdateStateSql;
        private readonly string m_UpdateProjectContractVersionSql;
        private readonly string m_VerifyStateSql;

        public ProjectQueryProvider()
        {
            m_Metadata = new ProjectTableMetadata();
            // Base query with no filter; GetProjectsQuery appends a WHERE clause on each call.
            m_GetProjectsSql = string.Format("SELECT {0} FROM {1}", GetColumnName(ProjectColumn.ProjectName), m_Metadata.TableName);
            // Passing "{0}" as the last argument leaves a literal {0} after the State column,
            // giving "SELECT State {0} FROM Projects WHERE ProjectName = @ProjectName " for
            // VerifyStateQuery to fill.
            m_VerifyStateSql = string.Format(
               "SELECT {2} {3} FROM {1} WHERE {0} = @{0} ",
               GetColumnName(ProjectColumn.ProjectName),
               m_Metadata.TableName,
               GetColumnName(ProjectColumn.State),
                "{0}");
            m_GetProjectInfosSql = string.Format(
                "SELECT {1}, {2}, {3}, {4} FROM {0}",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.ProjectName),
                GetColumnName(ProjectColumn.Json),
                GetColumnName(ProjectColumn.ProjectContractVersion),
                GetColumnName(ProjectColumn.State));
            m_UpdateProjectSql = string.Format(
                "UPDATE {0} SET {1} = @{1} WHERE {2} = @{2}",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.Json),
                GetColumnName(ProjectColumn.ProjectName));
            m_DeleteProjectSql = string.Format(
                "DELETE FROM {0} WHERE {1} = @{1}",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.ProjectName));
            m_CreateProjectSql = string.Format(
                "INSERT INTO {0} ( {1}, {2}, {3} ) VALUES ( @{1}, @{2}, @{3} )",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.ProjectName),
                GetColumnName(ProjectColumn.Json),
                GetColumnName(ProjectColumn.State));
            m_GetProjectInfoSql = string.Format(
                "SELECT {1}, {2}, {3}, {4} FROM {0} WHERE {1} = @{1}",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.ProjectName),
                GetColumnName(ProjectColumn.Json),
                GetColumnName(ProjectColumn.State),
                GetColumnName(ProjectColumn.ProjectContractVersion));
            // The same trick leaves "WHERE ({0}) AND ProjectName = @ProjectName", whose slot
            // UpdateProjectStateQuery fills with the allowed source states.
            m_UpdateStateSql = string.Format(
                "UPDATE {0} SET {1} = @{1} WHERE ({3}) AND {2} = @{2}",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.State),
                GetColumnName(ProjectColumn.ProjectName),
                "{0}");
            m_UpdateProjectContractVersionSql = string.Format(
                "UPDATE {0} SET {1} = @{1} WHERE {2} = @{2}",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.ProjectContractVersion),
                GetColumnName(ProjectColumn.ProjectName));

            // New rows get State 1 and ProjectContractVersion 0 when an insert leaves those
            // columns out.
            m_CreateProjectTableSql = string.Format(
                "CREATE TABLE {0} " +
                "( {1} Text NOT NULL PRIMARY KEY UNIQUE, " +
                "{2} Text, " +
                "{3} Integer DEFAULT 1, " +
                "{4} Integer DEFAULT 0 );",
                m_Metadata.TableName,
                GetColumnName(ProjectColumn.ProjectName),
                GetColumnName(ProjectColumn.Json),
                GetColumnName(ProjectColumn.State),
                GetColumnName(ProjectColumn.ProjectContractVersion));
        }

        public Query GetProjectsQuery(ProjectState[] states)
        {
            var getProjectsSql = m_GetProjectsSql;
            var query = new Query();

            for (int i = 0; i < states.Length; i++)
            {
                var state = states[i];
                if (i == 0)
                {
                    getProjectsSql += " WHERE ";
                }
                else
                {
                    getProjectsSql += " OR ";
                }

                // Each state gets its own numbered parameter, so the same parameter name is never
                // bound twice.
                getProjectsSql += GetColumnName(ProjectColumn.State) + "= @" + GetColumnName(ProjectColumn.State) + i;
                query.Parameters.Add(new QueryParameter()
                {
                    Name = GetColumnName(ProjectColumn.State) + i,
                    Value = (int)state
                });
            }

            query.Sql = getProjectsSql;
            return query;
        }

        public Query GetProjectInfosQuery()
        {
            return new Query()
            {
                Sql = m_GetProjectInfosSql
            };
        }

        public Query UpdateProjectQuery(string projectName, string jsonData)
        {
            return new Query()
            {
                Sql = m_UpdateProjectSql,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.Json), Value = jsonData },
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.ProjectName), Value = projectName },
                }
            };
        }

        public Query DeleteProjectQuery(string projectName)
        {
            return new Query()
            {
                Sql = m_DeleteProjectSql,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.ProjectName), Value = projectName },
                }
            };
        }

        /// <summary>
        /// The contract version is left out, so new projects take the column default of 0, and
        /// every new row starts in the Created state.
        /// </summary>
        public Query CreateProjectQuery(string projectName, string json)
        {
            return new Query()
            {
                Sql = m_CreateProjectSql,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.ProjectName), Value = projectName },
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.Json), Value = json },
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.State), Value = ProjectState.Created },
                }
            };
        }

        public Query VerifyStateQuery(string projectName, ProjectState[] permitedStates)
        {
            var verifyStateSql = m_VerifyStateSql;
            var query = new Query();
            var queryState = string.Empty;

            for (int i = 0; i < permitedStates.Length; i++)
            {
                var state = permitedStates[i];
                if (i == 0)
                {
                    // The opening " ,( " adds the comma that separates the condition from the
                    // State column.
                    queryState += " ,( ";
                }

                if (i != 0)
                {
                    queryState += " OR ";
                }

                queryState += GetColumnName(ProjectColumn.State) + " = @" + GetColumnName(ProjectColumn.State) + i;
                query.Parameters.Add(new QueryParameter()
                {
                    Name = GetColumnName(ProjectColumn.State) + i,
                    Value = (int)state
                });
            }

            // The closing parenthesis is added only when an opening one was.
            if (permitedStates.Length != 0)
            {
                queryState += " ) ";
            }

            query.Sql = string.Format(verifyStateSql, queryState);
            query.Parameters.Add(new QueryParameter()
            {
                Name = GetColumnName(ProjectColumn.ProjectName),
                Value = projectName
            });

            return query;
        }

        /// <summary>
        /// Allowed moves: ReadyToBeUsed from Created, ReadyToBeUsed or Deleting; Deleting from
        /// Disabled, ReadyToBeUsed, Created or Deleting; Disabled only from ReadyToBeUsed. The
        /// source states go into the SQL as number literals, while the target state and project
        /// name go in as parameters.
        /// </summary>
        public Query UpdateProjectStateQuery(string projectName, ProjectState targetState)
        {
            const int created = (int)ProjectState.Created;
            const int readytobeused = (int)ProjectState.ReadyToBeUsed;
            const int disabled = (int)ProjectState.Disabled;
            const int deleting = (int)ProjectState.Deleting;
            // A target state without a case is reachable from no state: no row changes.
            string stateQuery = "0";

            switch (targetState)
            {
                case ProjectState.ReadyToBeUsed:
                    stateQuery = string.Format("State={0} OR State={1} OR State={2}", created, readytobeused, deleting);
                    break;
                case ProjectState.Deleting:
                    stateQuery = string.Format("State={0} OR State={1} OR State = {2} OR State = {3}", disabled, readytobeused, created, deleting);
                    break;
                case ProjectState.Disabled:
                    stateQuery = string.Format("State={0}", readytobeused);
                    break;
            }

            // Fills the {0} slot; e.g. target Disabled yields "WHERE (State=n) AND ProjectName =
            // @ProjectName", with n the number of ReadyToBeUsed.
            var query = string.Format(m_UpdateStateSql, stateQuery);

            return new Query()
            {
                Sql = query,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.State), Value = targetState },
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.ProjectName), Value = projectName },
                }
            };
        }

        public Query UpdateProjectContractVersionQuery(string projectName, int projectContractVersion)
        {
            // The statement has no {0} slot, so this format leaves it unchanged and the version
            // reaches the database only through its parameter.
            string query = string.Format(m_UpdateProjectContractVersionSql, projectContractVersion);

            return new Query()
            {
                Sql = query,
                Parameters =
                {
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.ProjectName), Value = projectName },
                    new QueryParameter() { Name = GetColumnName(ProjectColumn.ProjectContractVersion), Value = projectContractVersion }
                }
            };
        }

        public Query GetProjectInfoQuery(string projectName)
        {
            return new Query()
            {
                Sql = m_GetProjectInfoSql,
                Parameters =
                {
                    new QueryParameter(){ Name = GetColumnName(ProjectColumn.ProjectName), Value = projectName },
                }
            };
        }

        public Query CreateTableQuery()
        {
            return new Query()
            {
                Sql = m_CreateProjectTableSql
            };
        }

        /// <summary>
        /// Throws KeyNotFoundException for a column missing from the map.
        /// </summary>
        public string GetColumnName(ProjectColumn column)
        {
            return m_Metadata.Columns[column];
        }
    }
}
