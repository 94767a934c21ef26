-- evdenexweb: 表结构，取自 002_Model/src 中以 "evdenexweb" 为连接的 DatabaseObject_*、Profile_* 类
-- (TABLE_NAME、ID_FIELD 为自增主键、每个 add(字段, 类型) 一列；配置表为过滤字段、profile_key、profile_value)。
-- 注释：表为菜单名，列为 CnColumnName，由 DatabaseObject.GetFromMenuName 与搜索页读回。

-- DatabaseObject_AgencyBasic
CREATE TABLE IF NOT EXISTS agency_basics (
    basic_id bigserial PRIMARY KEY,
    url varchar,
    ts_created timestamp,
    user_id bigint,
    status varchar
);
COMMENT ON TABLE agency_basics IS '机构基础信息';

-- Profile_AgencyBasic
CREATE TABLE IF NOT EXISTS agency_basics_profile (
    basic_id bigint NOT NULL,
    profile_key varchar NOT NULL,
    profile_value text
);
COMMENT ON TABLE agency_basics_profile IS '机构基础信息_配置';

-- DatabaseObject_Menu
CREATE TABLE IF NOT EXISTS menus (
    id bigserial PRIMARY KEY,
    parent_id bigint,
    name varchar,
    note varchar,
    table_comment varchar,
    total_level integer,
    current_level integer,
    sort_type varchar,
    data_type varchar,
    data_operation varchar,
    mainview varchar,
    chrs varchar,
    modifierkeys varchar,
    directions varchar,
    ranking integer
);
COMMENT ON TABLE menus IS '菜单';

-- DatabaseObject_MenuHelp
CREATE TABLE IF NOT EXISTS menus_helps (
    id bigserial PRIMARY KEY,
    menu_id bigint,
    gongneng varchar,
    caozuofangfa varchar,
    zhuyishixiang varchar
);
COMMENT ON TABLE menus_helps IS '菜单_帮助';

-- DatabaseObject_MenuImage
CREATE TABLE IF NOT EXISTS menus_images (
    image_id bigserial PRIMARY KEY,
    menu_id bigint,
    filename varchar,
    ranking integer
);
COMMENT ON TABLE menus_images IS '菜单_图片';

-- DatabaseObject_MenuRole
CREATE TABLE IF NOT EXISTS menus_role (
    id bigserial PRIMARY KEY,
    role_id bigint,
    menu_id bigint
);
COMMENT ON TABLE menus_role IS '菜单_角色';

-- DatabaseObject_Desktop
CREATE TABLE IF NOT EXISTS softwares (
    software_id bigserial PRIMARY KEY,
    user_id bigint,
    code text,
    name varchar,
    content text,
    ts_created timestamp,
    status varchar
);
COMMENT ON TABLE softwares IS '软件';

-- DatabaseObject_DesktopFile
CREATE TABLE IF NOT EXISTS softwares_files (
    file_id bigserial PRIMARY KEY,
    software_id bigint,
    filename varchar,
    ranking integer,
    ts_created timestamp,
    version_number varchar
);
COMMENT ON TABLE softwares_files IS '软件_附件';

-- DatabaseObject_WebTest
CREATE TABLE IF NOT EXISTS test (
    id bigserial PRIMARY KEY,
    ts_update timestamp
);
COMMENT ON TABLE test IS '测试';

-- DatabaseObject_User
CREATE TABLE IF NOT EXISTS users (
    user_id bigserial PRIMARY KEY,
    username varchar,
    password varchar,
    user_type varchar,
    ts_created timestamp,
    ts_last_login text,
    ts_last_ip varchar,
    ts_update timestamp
);
COMMENT ON TABLE users IS '管理员';

-- Profile_User
CREATE TABLE IF NOT EXISTS users_profile (
    user_id bigint NOT NULL,
    profile_key varchar NOT NULL,
    profile_value text
);
COMMENT ON TABLE users_profile IS '管理员_配置';
