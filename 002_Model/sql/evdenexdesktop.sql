-- evdenexdesktop: 表结构，取自 002_Model/src 中以 Settings.DesktopDbName 为连接的 DatabaseObject_*、Profile_* 类
-- (TABLE_NAME、ID_FIELD 为自增主键、每个 add(字段, 类型) 一列；配置表为过滤字段、profile_key、profile_value)。
-- 注释：表为菜单名，列为 CnColumnName，由 DatabaseObject.GetFromMenuName 与搜索页读回。

-- DatabaseObject_DataWenDang
CREATE TABLE IF NOT EXISTS data_wendang (
    id bigserial PRIMARY KEY,
    duser_id bigint,
    agency_id bigint,
    division_id bigint,
    department_id bigint,
    ts_created timestamp,
    ts_update timestamp,
    status varchar,
    mainview varchar,
    wendangfenlei bigint,
    title text,
    content text
);
COMMENT ON TABLE data_wendang IS '文档';
COMMENT ON COLUMN data_wendang.duser_id IS '用户';
COMMENT ON COLUMN data_wendang.agency_id IS '机构';
COMMENT ON COLUMN data_wendang.division_id IS '一级部门';
COMMENT ON COLUMN data_wendang.department_id IS '二级部门';
COMMENT ON COLUMN data_wendang.ts_created IS '创建时间';
COMMENT ON COLUMN data_wendang.ts_update IS '更新时间';
COMMENT ON COLUMN data_wendang.status IS '提交状态';
COMMENT ON COLUMN data_wendang.wendangfenlei IS '文档分类';
COMMENT ON COLUMN data_wendang.title IS '标题';
COMMENT ON COLUMN data_wendang.content IS '文档说明';

-- DatabaseObject_DataWenDangFile
CREATE TABLE IF NOT EXISTS data_wendang_files (
    file_id bigserial PRIMARY KEY,
    id bigint,
    filename varchar,
    note text,
    ts_created timestamp
);
COMMENT ON TABLE data_wendang_files IS '文档_附件';
COMMENT ON COLUMN data_wendang_files.id IS '主表';
COMMENT ON COLUMN data_wendang_files.filename IS '文件名';
COMMENT ON COLUMN data_wendang_files.note IS '说明';
COMMENT ON COLUMN data_wendang_files.ts_created IS '创建时间';

-- DatabaseObject_Duser
CREATE TABLE IF NOT EXISTS dusers (
    duser_id bigserial PRIMARY KEY,
    user_id bigint,
    agency_id bigint,
    division_id bigint,
    department_id bigint,
    level_id bigint,
    role_id bigint,
    dusername varchar,
    dpassword varchar,
    ts_created timestamp,
    ts_update timestamp,
    ts_last_login text,
    ts_last_ip varchar,
    status varchar
);
COMMENT ON TABLE dusers IS '用户库';
COMMENT ON COLUMN dusers.agency_id IS '机构';
COMMENT ON COLUMN dusers.division_id IS '一级部门';
COMMENT ON COLUMN dusers.department_id IS '二级部门';
COMMENT ON COLUMN dusers.level_id IS '浏览等级';
COMMENT ON COLUMN dusers.role_id IS '角色';
COMMENT ON COLUMN dusers.dusername IS '用户名';
COMMENT ON COLUMN dusers.ts_created IS '创建时间';
COMMENT ON COLUMN dusers.ts_update IS '更新时间';
COMMENT ON COLUMN dusers.ts_last_login IS '最后登录时间';
COMMENT ON COLUMN dusers.ts_last_ip IS '最后登录IP';
COMMENT ON COLUMN dusers.status IS '提交状态';

-- DatabaseObject_DuserAuth
CREATE TABLE IF NOT EXISTS dusers_auth (
    auth_id bigserial PRIMARY KEY,
    duser_id bigint,
    authority bigint
);
COMMENT ON TABLE dusers_auth IS '用户库_权限菜单';
COMMENT ON COLUMN dusers_auth.duser_id IS '主表';
COMMENT ON COLUMN dusers_auth.authority IS '菜单';

-- DatabaseObject_DuserFile
CREATE TABLE IF NOT EXISTS dusers_files (
    file_id bigserial PRIMARY KEY,
    duser_id bigint,
    filename varchar,
    note text,
    ts_created timestamp,
    ts_create timestamp,
    filepath varchar
);
COMMENT ON TABLE dusers_files IS '用户库_附件';
COMMENT ON COLUMN dusers_files.duser_id IS '主表';
COMMENT ON COLUMN dusers_files.filename IS '文件名';
COMMENT ON COLUMN dusers_files.note IS '说明';
COMMENT ON COLUMN dusers_files.ts_created IS '创建日期';
COMMENT ON COLUMN dusers_files.ts_create IS '创建时间';
COMMENT ON COLUMN dusers_files.filepath IS '文件路径';

-- DatabaseObject_DuserNote
CREATE TABLE IF NOT EXISTS dusers_notes (
    note_id bigserial PRIMARY KEY,
    duser_id bigint,
    note text,
    ts_created timestamp,
    ts_create timestamp
);
COMMENT ON TABLE dusers_notes IS '用户库_备注文件';
COMMENT ON COLUMN dusers_notes.duser_id IS '主表';
COMMENT ON COLUMN dusers_notes.note IS '备注';
COMMENT ON COLUMN dusers_notes.ts_created IS '创建时间';
COMMENT ON COLUMN dusers_notes.ts_create IS '对账日期';

-- Profile_Duser
CREATE TABLE IF NOT EXISTS dusers_profile (
    duser_id bigint NOT NULL,
    profile_key varchar NOT NULL,
    profile_value text
);
COMMENT ON TABLE dusers_profile IS '用户库_配置';

-- DatabaseObject_DuserRole
CREATE TABLE IF NOT EXISTS dusers_role (
    role_id bigserial PRIMARY KEY,
    duser_id bigint,
    role bigint
);
COMMENT ON TABLE dusers_role IS '用户库_角色';
COMMENT ON COLUMN dusers_role.duser_id IS '主表';
COMMENT ON COLUMN dusers_role.role IS '角色';

-- DatabaseObject_GeneralParam
CREATE TABLE IF NOT EXISTS general_params (
    params_id bigserial PRIMARY KEY,
    ts_create timestamp,
    ts_update timestamp,
    banner_image varchar,
    logo varchar,
    systemname_cn varchar,
    systemname_en varchar,
    footer_left varchar,
    footer_middle varchar,
    footer_right varchar,
    default_login_name varchar,
    default_password varchar
);
COMMENT ON TABLE general_params IS '全局参数表';
COMMENT ON COLUMN general_params.ts_create IS '创建时间';
COMMENT ON COLUMN general_params.ts_update IS '更新时间';
COMMENT ON COLUMN general_params.banner_image IS '背景图片';
COMMENT ON COLUMN general_params.logo IS 'Logo';
COMMENT ON COLUMN general_params.systemname_cn IS '系统名-中文';
COMMENT ON COLUMN general_params.systemname_en IS '系统名-英文';
COMMENT ON COLUMN general_params.footer_left IS '页脚-左';
COMMENT ON COLUMN general_params.footer_middle IS '页脚-中';
COMMENT ON COLUMN general_params.footer_right IS '页脚-右';
COMMENT ON COLUMN general_params.default_login_name IS '默认登录名';
COMMENT ON COLUMN general_params.default_password IS '默认登录密码';

-- DatabaseObject_GongZuoTaiZhang
CREATE TABLE IF NOT EXISTS gongzuotaizhang (
    id bigserial PRIMARY KEY,
    template_id bigint,
    duser_id bigint,
    agency_id bigint,
    division_id bigint,
    ts_created timestamp,
    ts_update timestamp,
    status varchar,
    tablename varchar
);
COMMENT ON TABLE gongzuotaizhang IS '工作台账';
COMMENT ON COLUMN gongzuotaizhang.template_id IS '台账模版ID';
COMMENT ON COLUMN gongzuotaizhang.duser_id IS '用户';
COMMENT ON COLUMN gongzuotaizhang.agency_id IS '机构';
COMMENT ON COLUMN gongzuotaizhang.division_id IS '一级部门';
COMMENT ON COLUMN gongzuotaizhang.ts_created IS '创建时间';
COMMENT ON COLUMN gongzuotaizhang.ts_update IS '更新时间';
COMMENT ON COLUMN gongzuotaizhang.status IS '提交状态';
COMMENT ON COLUMN gongzuotaizhang.tablename IS '台账名称';

-- DatabaseObject_GongZuoTaiZhangFile
CREATE TABLE IF NOT EXISTS gongzuotaizhang_files (
    file_id bigserial PRIMARY KEY,
    id bigint,
    filename varchar,
    note text,
    ts_created timestamp
);
COMMENT ON TABLE gongzuotaizhang_files IS '工作台账_附件';
COMMENT ON COLUMN gongzuotaizhang_files.id IS '主表';
COMMENT ON COLUMN gongzuotaizhang_files.filename IS '文件名';
COMMENT ON COLUMN gongzuotaizhang_files.note IS '说明';
COMMENT ON COLUMN gongzuotaizhang_files.ts_created IS '创建时间';

-- DatabaseObject_GongZuoTaiZhangNote
CREATE TABLE IF NOT EXISTS gongzuotaizhang_notes (
    note_id bigserial PRIMARY KEY,
    id bigint,
    note text,
    ts_created timestamp
);
COMMENT ON TABLE gongzuotaizhang_notes IS '工作台账_备注';
COMMENT ON COLUMN gongzuotaizhang_notes.id IS '主表';
COMMENT ON COLUMN gongzuotaizhang_notes.note IS '备注';
COMMENT ON COLUMN gongzuotaizhang_notes.ts_created IS '创建时间';

-- Profile_GongZuoTaiZhang
CREATE TABLE IF NOT EXISTS gongzuotaizhang_profile (
    id bigint NOT NULL,
    profile_key varchar NOT NULL,
    profile_value text
);
COMMENT ON TABLE gongzuotaizhang_profile IS '工作台账_配置';

-- DatabaseObject_ShAindex
CREATE TABLE IF NOT EXISTS sh_aindex (
    index_id bigserial PRIMARY KEY,
    riqi timestamp,
    stock_open double precision,
    stock_high double precision,
    stock_low double precision,
    stock_close double precision,
    stock_volume bigint,
    stock_amount double precision,
    stock_quotes_change double precision,
    stock_currency double precision
);
COMMENT ON TABLE sh_aindex IS '上证指数';
COMMENT ON COLUMN sh_aindex.riqi IS '日期';
COMMENT ON COLUMN sh_aindex.stock_open IS '开盘';
COMMENT ON COLUMN sh_aindex.stock_high IS '最高';
COMMENT ON COLUMN sh_aindex.stock_low IS '最低';
COMMENT ON COLUMN sh_aindex.stock_close IS '收盘';
COMMENT ON COLUMN sh_aindex.stock_volume IS '成交量';
COMMENT ON COLUMN sh_aindex.stock_amount IS '成交额';
COMMENT ON COLUMN sh_aindex.stock_quotes_change IS '涨幅';
COMMENT ON COLUMN sh_aindex.stock_currency IS '流通股';

-- DatabaseObject_ShiWuTaiZhang
CREATE TABLE IF NOT EXISTS shiwutaizhang (
    id bigserial PRIMARY KEY,
    template_id bigint,
    duser_id bigint,
    agency_id bigint,
    division_id bigint,
    ts_created timestamp,
    ts_update timestamp,
    status varchar,
    tablename varchar
);
COMMENT ON TABLE shiwutaizhang IS '实物台账';
COMMENT ON COLUMN shiwutaizhang.template_id IS '台账模版ID';
COMMENT ON COLUMN shiwutaizhang.duser_id IS '用户';
COMMENT ON COLUMN shiwutaizhang.agency_id IS '机构';
COMMENT ON COLUMN shiwutaizhang.division_id IS '一级部门';
COMMENT ON COLUMN shiwutaizhang.ts_created IS '创建时间';
COMMENT ON COLUMN shiwutaizhang.ts_update IS '更新时间';
COMMENT ON COLUMN shiwutaizhang.status IS '提交状态';
COMMENT ON COLUMN shiwutaizhang.tablename IS '台账名称';

-- DatabaseObject_ShiWuTaiZhangFile
CREATE TABLE IF NOT EXISTS shiwutaizhang_files (
    file_id bigserial PRIMARY KEY,
    id bigint,
    filename varchar,
    note text,
    ts_created timestamp
);
COMMENT ON TABLE shiwutaizhang_files IS '实物台账_附件';
COMMENT ON COLUMN shiwutaizhang_files.id IS '主表';
COMMENT ON COLUMN shiwutaizhang_files.filename IS '文件名';
COMMENT ON COLUMN shiwutaizhang_files.note IS '说明';
COMMENT ON COLUMN shiwutaizhang_files.ts_created IS '创建时间';

-- DatabaseObject_ShiWuTaiZhangNote
CREATE TABLE IF NOT EXISTS shiwutaizhang_notes (
    note_id bigserial PRIMARY KEY,
    id bigint,
    note text,
    ts_created timestamp
);
COMMENT ON TABLE shiwutaizhang_notes IS '实物台账_备注';
COMMENT ON COLUMN shiwutaizhang_notes.id IS '主表';
COMMENT ON COLUMN shiwutaizhang_notes.note IS '备注';
COMMENT ON COLUMN shiwutaizhang_notes.ts_created IS '创建时间';

-- Profile_ShiWuTaiZhang
CREATE TABLE IF NOT EXISTS shiwutaizhang_profile (
    id bigint NOT NULL,
    profile_key varchar NOT NULL,
    profile_value text
);
COMMENT ON TABLE shiwutaizhang_profile IS '实物台账_配置';

-- DatabaseObject_StockCjdx
CREATE TABLE IF NOT EXISTS stock_cjdx (
    stock_id bigserial PRIMARY KEY,
    code varchar,
    name varchar,
    industry varchar,
    clean_profit numeric,
    clean_profit_compare numeric,
    investment_income numeric,
    income_compare numeric,
    earnings numeric,
    currency numeric,
    quan_yi_bi numeric,
    jing_yi_lv numeric,
    mao_li_lv numeric,
    ying_ye_li_run_lv numeric,
    jing_li_run_lv numeric,
    tiao_zheng_jing_zi numeric,
    shangshi_riqi timestamp,
    finance_riqi timestamp,
    risk_warning text,
    is_basic integer,
    is_technology integer
);
COMMENT ON TABLE stock_cjdx IS 'Cjdx股票';
COMMENT ON COLUMN stock_cjdx.code IS '代码';
COMMENT ON COLUMN stock_cjdx.name IS '名称';
COMMENT ON COLUMN stock_cjdx.industry IS '细分行业';
COMMENT ON COLUMN stock_cjdx.clean_profit IS '净利润';
COMMENT ON COLUMN stock_cjdx.clean_profit_compare IS '利润同比';
COMMENT ON COLUMN stock_cjdx.investment_income IS '投资收益';
COMMENT ON COLUMN stock_cjdx.income_compare IS '收入同比';
COMMENT ON COLUMN stock_cjdx.earnings IS '每股收益';
COMMENT ON COLUMN stock_cjdx.currency IS '流通股(亿)';
COMMENT ON COLUMN stock_cjdx.quan_yi_bi IS '权益比%';
COMMENT ON COLUMN stock_cjdx.jing_yi_lv IS '净益率%';
COMMENT ON COLUMN stock_cjdx.mao_li_lv IS '毛利率%';
COMMENT ON COLUMN stock_cjdx.ying_ye_li_run_lv IS '营业利润率%';
COMMENT ON COLUMN stock_cjdx.jing_li_run_lv IS '净利润率%';
COMMENT ON COLUMN stock_cjdx.tiao_zheng_jing_zi IS '调整后净资';
COMMENT ON COLUMN stock_cjdx.shangshi_riqi IS '上市日期';
COMMENT ON COLUMN stock_cjdx.finance_riqi IS '财务更新';
COMMENT ON COLUMN stock_cjdx.risk_warning IS '风险提示';
COMMENT ON COLUMN stock_cjdx.is_basic IS '基本';
COMMENT ON COLUMN stock_cjdx.is_technology IS '技术';

-- DatabaseObject_StockCjdxDay
CREATE TABLE IF NOT EXISTS stock_cjdx_day (
    id bigserial PRIMARY KEY,
    stock_id bigint,
    riqi timestamp,
    stock_open numeric,
    stock_high numeric,
    stock_low numeric,
    stock_close numeric,
    stock_before_close numeric,
    stock_volume bigint,
    stock_amount numeric,
    cjdx_low integer,
    cjdx_high integer,
    cjdx_mid integer,
    cyq double precision,
    max_volume_price_range varchar,
    max_volume_price_proportion integer,
    close_price_range varchar,
    close_price_proportion integer,
    short_change_10 double precision,
    short_change_15 double precision,
    short_change_20 double precision,
    max_volume_price numeric
);
COMMENT ON TABLE stock_cjdx_day IS 'Cjdx股票日数据';
COMMENT ON COLUMN stock_cjdx_day.stock_id IS '主表ID';
COMMENT ON COLUMN stock_cjdx_day.riqi IS '日期';
COMMENT ON COLUMN stock_cjdx_day.stock_open IS '开盘';
COMMENT ON COLUMN stock_cjdx_day.stock_high IS '最高';
COMMENT ON COLUMN stock_cjdx_day.stock_low IS '最低';
COMMENT ON COLUMN stock_cjdx_day.stock_close IS '收盘';
COMMENT ON COLUMN stock_cjdx_day.stock_before_close IS '昨收';
COMMENT ON COLUMN stock_cjdx_day.stock_volume IS '成交量';
COMMENT ON COLUMN stock_cjdx_day.stock_amount IS '成交额';
COMMENT ON COLUMN stock_cjdx_day.cjdx_low IS 'Cjdx低位';
COMMENT ON COLUMN stock_cjdx_day.cjdx_high IS 'Cjdx高位';
COMMENT ON COLUMN stock_cjdx_day.cjdx_mid IS 'Cjdx中位';
COMMENT ON COLUMN stock_cjdx_day.cyq IS 'CYQ%';
COMMENT ON COLUMN stock_cjdx_day.max_volume_price_range IS '峰位';
COMMENT ON COLUMN stock_cjdx_day.max_volume_price_proportion IS '峰量比';
COMMENT ON COLUMN stock_cjdx_day.close_price_range IS '价位';
COMMENT ON COLUMN stock_cjdx_day.close_price_proportion IS '价量比';
COMMENT ON COLUMN stock_cjdx_day.short_change_10 IS '10日最高%';
COMMENT ON COLUMN stock_cjdx_day.short_change_15 IS '15日最高%';
COMMENT ON COLUMN stock_cjdx_day.short_change_20 IS '20日最高%';
COMMENT ON COLUMN stock_cjdx_day.max_volume_price IS '峰价';

-- DatabaseObject_StockSma
CREATE TABLE IF NOT EXISTS stock_sma (
    stock_id bigserial PRIMARY KEY,
    code varchar,
    name varchar,
    industry varchar,
    clean_profit numeric,
    clean_profit_compare numeric,
    investment_income numeric,
    income_compare numeric,
    earnings numeric,
    currency numeric,
    quan_yi_bi numeric,
    jing_yi_lv numeric,
    mao_li_lv numeric,
    ying_ye_li_run_lv numeric,
    jing_li_run_lv numeric,
    tiao_zheng_jing_zi numeric,
    shangshi_riqi timestamp,
    finance_riqi timestamp,
    risk_warning text,
    is_basic integer,
    is_technology integer
);
COMMENT ON TABLE stock_sma IS 'Sma股票';
COMMENT ON COLUMN stock_sma.code IS '代码';
COMMENT ON COLUMN stock_sma.name IS '名称';
COMMENT ON COLUMN stock_sma.industry IS '细分行业';
COMMENT ON COLUMN stock_sma.clean_profit IS '净利润';
COMMENT ON COLUMN stock_sma.clean_profit_compare IS '利润同比';
COMMENT ON COLUMN stock_sma.investment_income IS '投资收益';
COMMENT ON COLUMN stock_sma.income_compare IS '收入同比';
COMMENT ON COLUMN stock_sma.earnings IS '每股收益';
COMMENT ON COLUMN stock_sma.currency IS '流通股(亿)';
COMMENT ON COLUMN stock_sma.quan_yi_bi IS '权益比%';
COMMENT ON COLUMN stock_sma.jing_yi_lv IS '净益率%';
COMMENT ON COLUMN stock_sma.mao_li_lv IS '毛利率%';
COMMENT ON COLUMN stock_sma.ying_ye_li_run_lv IS '营业利润率%';
COMMENT ON COLUMN stock_sma.jing_li_run_lv IS '净利润率%';
COMMENT ON COLUMN stock_sma.tiao_zheng_jing_zi IS '调整后净资';
COMMENT ON COLUMN stock_sma.shangshi_riqi IS '上市日期';
COMMENT ON COLUMN stock_sma.finance_riqi IS '财务更新';
COMMENT ON COLUMN stock_sma.risk_warning IS '风险提示';
COMMENT ON COLUMN stock_sma.is_basic IS '基本';
COMMENT ON COLUMN stock_sma.is_technology IS '技术';

-- DatabaseObject_StockSmaDay
CREATE TABLE IF NOT EXISTS stock_sma_day (
    id bigserial PRIMARY KEY,
    stock_id bigint,
    riqi timestamp,
    stock_open numeric,
    stock_high numeric,
    stock_low numeric,
    stock_close numeric,
    stock_before_close numeric,
    stock_volume bigint,
    stock_amount numeric,
    sma_low integer,
    cyq double precision,
    max_volume_price_range varchar,
    max_volume_price_proportion integer,
    close_price_range varchar,
    close_price_proportion integer,
    short_change_10 double precision,
    short_change_15 double precision,
    short_change_20 double precision,
    max_volume_price numeric
);
COMMENT ON TABLE stock_sma_day IS 'Sma股票日数据';
COMMENT ON COLUMN stock_sma_day.stock_id IS '主表ID';
COMMENT ON COLUMN stock_sma_day.riqi IS '日期';
COMMENT ON COLUMN stock_sma_day.stock_open IS '开盘';
COMMENT ON COLUMN stock_sma_day.stock_high IS '最高';
COMMENT ON COLUMN stock_sma_day.stock_low IS '最低';
COMMENT ON COLUMN stock_sma_day.stock_close IS '收盘';
COMMENT ON COLUMN stock_sma_day.stock_before_close IS '昨收';
COMMENT ON COLUMN stock_sma_day.stock_volume IS '成交量';
COMMENT ON COLUMN stock_sma_day.stock_amount IS '成交额';
COMMENT ON COLUMN stock_sma_day.sma_low IS 'Sma';
COMMENT ON COLUMN stock_sma_day.cyq IS 'CYQ%';
COMMENT ON COLUMN stock_sma_day.max_volume_price_range IS '峰位';
COMMENT ON COLUMN stock_sma_day.max_volume_price_proportion IS '峰量比%';
COMMENT ON COLUMN stock_sma_day.close_price_range IS '价位';
COMMENT ON COLUMN stock_sma_day.close_price_proportion IS '价量比%';
COMMENT ON COLUMN stock_sma_day.short_change_10 IS '10日最高%';
COMMENT ON COLUMN stock_sma_day.short_change_15 IS '15日最高%';
COMMENT ON COLUMN stock_sma_day.short_change_20 IS '20日最高%';
COMMENT ON COLUMN stock_sma_day.max_volume_price IS '峰价';

-- DatabaseObject_TaskAnnex
CREATE TABLE IF NOT EXISTS task_annexs (
    annex_id bigserial PRIMARY KEY,
    id bigint,
    menu_id bigint,
    filename varchar,
    note varchar,
    ts_created timestamp
);
COMMENT ON TABLE task_annexs IS '附件';
COMMENT ON COLUMN task_annexs.id IS '附件';
COMMENT ON COLUMN task_annexs.menu_id IS '菜单';
COMMENT ON COLUMN task_annexs.filename IS '文件名';
COMMENT ON COLUMN task_annexs.note IS '说明';
COMMENT ON COLUMN task_annexs.ts_created IS '创建时间';

-- DatabaseObject_TaskTableTemplate
CREATE TABLE IF NOT EXISTS task_tabletemplate (
    task_id bigserial PRIMARY KEY,
    duser_id bigint,
    agency_id bigint,
    division_id bigint,
    status varchar,
    name varchar,
    tabletype varchar,
    content text,
    isvalidation varchar,
    submitdate timestamp
);
COMMENT ON TABLE task_tabletemplate IS '任务计划台帐';
COMMENT ON COLUMN task_tabletemplate.duser_id IS '用户';
COMMENT ON COLUMN task_tabletemplate.agency_id IS '机构';
COMMENT ON COLUMN task_tabletemplate.division_id IS '一级部门';
COMMENT ON COLUMN task_tabletemplate.status IS '提交状态';
COMMENT ON COLUMN task_tabletemplate.name IS '表格名称';
COMMENT ON COLUMN task_tabletemplate.tabletype IS '台账类型';
COMMENT ON COLUMN task_tabletemplate.content IS '填制说明';
COMMENT ON COLUMN task_tabletemplate.isvalidation IS '校验有效期';
COMMENT ON COLUMN task_tabletemplate.submitdate IS '提交时间';

-- DatabaseObject_TaskTableTemplateDivision
CREATE TABLE IF NOT EXISTS task_tabletemplate_division (
    id bigserial PRIMARY KEY,
    task_id bigint,
    divisionid bigint
);
COMMENT ON TABLE task_tabletemplate_division IS '任务计划填制部门台帐';
COMMENT ON COLUMN task_tabletemplate_division.task_id IS '主表';
COMMENT ON COLUMN task_tabletemplate_division.divisionid IS '填制部门';

-- DatabaseObject_TaskTableTemplateZiDuan
CREATE TABLE IF NOT EXISTS task_tabletemplate_ziduan (
    id bigserial PRIMARY KEY,
    task_id bigint,
    name varchar,
    leixing varchar,
    ranking integer
);
COMMENT ON TABLE task_tabletemplate_ziduan IS '任务计划填制字段台帐';
COMMENT ON COLUMN task_tabletemplate_ziduan.task_id IS '主表';
COMMENT ON COLUMN task_tabletemplate_ziduan.name IS '字段名称';
COMMENT ON COLUMN task_tabletemplate_ziduan.leixing IS '字段类型';
COMMENT ON COLUMN task_tabletemplate_ziduan.ranking IS '排序';

-- DatabaseObject_TaskTongZhi
CREATE TABLE IF NOT EXISTS task_tongzhi (
    task_id bigserial PRIMARY KEY,
    duser_id bigint,
    agency_id bigint,
    division_id bigint,
    ts_created timestamp,
    ts_update timestamp,
    status varchar,
    bianhao integer,
    title text,
    content text,
    submitdate timestamp
);
COMMENT ON TABLE task_tongzhi IS '通知';
COMMENT ON COLUMN task_tongzhi.duser_id IS '用户';
COMMENT ON COLUMN task_tongzhi.agency_id IS '机构';
COMMENT ON COLUMN task_tongzhi.division_id IS '一级部门';
COMMENT ON COLUMN task_tongzhi.ts_created IS '创建时间';
COMMENT ON COLUMN task_tongzhi.ts_update IS '更新时间';
COMMENT ON COLUMN task_tongzhi.status IS '提交状态';
COMMENT ON COLUMN task_tongzhi.bianhao IS '编号';
COMMENT ON COLUMN task_tongzhi.title IS '标题';
COMMENT ON COLUMN task_tongzhi.content IS '内容';
COMMENT ON COLUMN task_tongzhi.submitdate IS '经办人提交时间';

-- DatabaseObject_TaskWorkplan
CREATE TABLE IF NOT EXISTS task_workplan (
    task_id bigserial PRIMARY KEY,
    duser_id bigint,
    agency_id bigint,
    division_id bigint,
    department_id bigint,
    ts_created timestamp,
    ts_update timestamp,
    status varchar,
    bianhao bigint,
    name text,
    title text,
    content text,
    zhongyaojibie bigint,
    jinjijibie bigint,
    startdate timestamp,
    stopdate timestamp,
    submitdate timestamp,
    lastview varchar
);
COMMENT ON TABLE task_workplan IS '工作计划';
COMMENT ON COLUMN task_workplan.duser_id IS '用户';
COMMENT ON COLUMN task_workplan.agency_id IS '机构';
COMMENT ON COLUMN task_workplan.division_id IS '一级部门';
COMMENT ON COLUMN task_workplan.department_id IS '二级部门';
COMMENT ON COLUMN task_workplan.ts_created IS '创建时间';
COMMENT ON COLUMN task_workplan.ts_update IS '更新时间';
COMMENT ON COLUMN task_workplan.status IS '提交状态';
COMMENT ON COLUMN task_workplan.bianhao IS '编号';
COMMENT ON COLUMN task_workplan.name IS '计划名称';
COMMENT ON COLUMN task_workplan.title IS '计划目标';
COMMENT ON COLUMN task_workplan.content IS '工作内容、方法及流程';
COMMENT ON COLUMN task_workplan.zhongyaojibie IS '重要级别';
COMMENT ON COLUMN task_workplan.jinjijibie IS '紧急级别';
COMMENT ON COLUMN task_workplan.startdate IS '开始时间';
COMMENT ON COLUMN task_workplan.stopdate IS '结束时间';
COMMENT ON COLUMN task_workplan.submitdate IS '经办人提交时间';
COMMENT ON COLUMN task_workplan.lastview IS '最后保存页';

-- DatabaseObject_TaskWorkplanPaiGongDan
CREATE TABLE IF NOT EXISTS task_workplan_paigongdan (
    id bigserial PRIMARY KEY,
    task_id bigint,
    duser_id bigint,
    ts_created timestamp,
    ts_update timestamp,
    status varchar,
    duserid bigint,
    title text,
    content text,
    kaohebiaozhun text,
    startdate timestamp,
    stopdate timestamp,
    submitdate timestamp,
    banlijinduhuibao text,
    wanchengfuzeren bigint,
    wanchengfuzerensubmitdate timestamp,
    zhenggai varchar,
    yijian text,
    kaopingren bigint,
    kaopingrensubmitdate timestamp
);
COMMENT ON TABLE task_workplan_paigongdan IS '日常工作派工单';
COMMENT ON COLUMN task_workplan_paigongdan.task_id IS '主表';
COMMENT ON COLUMN task_workplan_paigongdan.duser_id IS '用户';
COMMENT ON COLUMN task_workplan_paigongdan.ts_created IS '创建时间';
COMMENT ON COLUMN task_workplan_paigongdan.ts_update IS '更新时间';
COMMENT ON COLUMN task_workplan_paigongdan.status IS '提交状态';
COMMENT ON COLUMN task_workplan_paigongdan.duserid IS '所属用户';
COMMENT ON COLUMN task_workplan_paigongdan.title IS '计划目标';
COMMENT ON COLUMN task_workplan_paigongdan.content IS '工作内容';
COMMENT ON COLUMN task_workplan_paigongdan.kaohebiaozhun IS '考核标准';
COMMENT ON COLUMN task_workplan_paigongdan.startdate IS '开始时间';
COMMENT ON COLUMN task_workplan_paigongdan.stopdate IS '结束时间';
COMMENT ON COLUMN task_workplan_paigongdan.submitdate IS '经办人提交时间';
COMMENT ON COLUMN task_workplan_paigongdan.banlijinduhuibao IS '办理进度汇报';
COMMENT ON COLUMN task_workplan_paigongdan.wanchengfuzeren IS '完成负责人';
COMMENT ON COLUMN task_workplan_paigongdan.wanchengfuzerensubmitdate IS '完成负责人提交时间';
COMMENT ON COLUMN task_workplan_paigongdan.zhenggai IS '是否整改';
COMMENT ON COLUMN task_workplan_paigongdan.yijian IS '考评意见';
COMMENT ON COLUMN task_workplan_paigongdan.kaopingren IS '考评人';
COMMENT ON COLUMN task_workplan_paigongdan.kaopingrensubmitdate IS '考评人提交时间';

-- DatabaseObject_TaskWorkplanTransactor
CREATE TABLE IF NOT EXISTS task_workplan_transactor (
    id bigserial PRIMARY KEY,
    task_id bigint,
    duser_id bigint
);
COMMENT ON TABLE task_workplan_transactor IS '工作计划_办事人';
COMMENT ON COLUMN task_workplan_transactor.task_id IS '主表';
COMMENT ON COLUMN task_workplan_transactor.duser_id IS '用户';

-- DatabaseObject_DesktopTest
CREATE TABLE IF NOT EXISTS test (
    id bigserial PRIMARY KEY,
    ts_update timestamp
);
COMMENT ON TABLE test IS '测试';

-- DatabaseObject_ViewsProcesser
CREATE TABLE IF NOT EXISTS views_processers (
    view_r_id bigserial PRIMARY KEY,
    ts_create timestamp,
    ts_update timestamp,
    model_name varchar,
    qry_pack_name varchar,
    display_pack_name varchar,
    view_name varchar,
    params_one varchar,
    params_two varchar,
    params_three varchar,
    sort bigint,
    menu_code varchar,
    andor varchar,
    is_stable boolean,
    module boolean
);
COMMENT ON TABLE views_processers IS '后台-前台_页面视图管理';
COMMENT ON COLUMN views_processers.ts_create IS '创建时间';
COMMENT ON COLUMN views_processers.ts_update IS '更新时间';
COMMENT ON COLUMN views_processers.model_name IS '模块名';
COMMENT ON COLUMN views_processers.qry_pack_name IS '查询模块';
COMMENT ON COLUMN views_processers.display_pack_name IS '操作模块';
COMMENT ON COLUMN views_processers.view_name IS '视图名称';
COMMENT ON COLUMN views_processers.params_one IS '附加参数一';
COMMENT ON COLUMN views_processers.params_two IS '附加参数二';
COMMENT ON COLUMN views_processers.params_three IS '附加参数三';
COMMENT ON COLUMN views_processers.sort IS '排序';
COMMENT ON COLUMN views_processers.menu_code IS '菜单Id';
COMMENT ON COLUMN views_processers.andor IS '连接方法';
COMMENT ON COLUMN views_processers.is_stable IS '稳定页';
COMMENT ON COLUMN views_processers.module IS '是否模型层';

-- DatabaseObject_ViewsRelate
CREATE TABLE IF NOT EXISTS views_relates (
    view_r_id bigserial PRIMARY KEY,
    ts_create timestamp,
    ts_update timestamp,
    model_name varchar,
    left_table varchar,
    right_table varchar,
    relate_cols varchar
);
COMMENT ON TABLE views_relates IS '关联表';
COMMENT ON COLUMN views_relates.ts_create IS '创建时间';
COMMENT ON COLUMN views_relates.ts_update IS '更新时间';
COMMENT ON COLUMN views_relates.model_name IS '模块';
COMMENT ON COLUMN views_relates.left_table IS '左侧表';
COMMENT ON COLUMN views_relates.right_table IS '右侧表';
COMMENT ON COLUMN views_relates.relate_cols IS '关联键';
