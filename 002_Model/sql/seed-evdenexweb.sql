-- evdenexweb 的初始数据（在 evdenexweb.sql 之后载入）：启动时加载的行、代码按名称查找的菜单、一个管理员。
-- 菜单 note='L' 才被加载；sort_type 'sort' 为分类/菜单组，'table' 为打开页面的菜单，mainview 为视图的导出名；
-- 同名或同 mainview 的菜单只能有一个（DatabaseObject_Menu.getOneMenu）；同级菜单按 ranking 排序。
-- 环节菜单（发起人 等）是页面菜单的子菜单，只在各自页面菜单下按名称查找，故可同名。
-- 菜单 id 固定，evdenexdesktop 的 dusers / dusers_auth 引用它们（见 seed-evdenexdesktop.sql）。

-- 本程序代号（_InitLoginDatabaseObjects.InitLoginWebDatabaseObjects）
INSERT INTO softwares (software_id, user_id, code, name, content, ts_created, status)
VALUES (1, 1, 'mO6wzpie', 'EvdeNex Desktop', '', now(), 'L');

-- 机构基础信息 basic_id=1
INSERT INTO agency_basics (basic_id, url, ts_created, user_id, status)
VALUES (1, '', now(), 1, 'L');

-- 测试行 id=1：ts_update 为菜单缓存的时间戳，菜单改动后更新它客户端才重新加载菜单
INSERT INTO test (id, ts_update) VALUES (1, now());

-- 管理员（users，user_type='innermember'），口令存 MD5（CreateMD5.getMd5Hash：UTF-8 的 32 位小写十六进制）
INSERT INTO users (user_id, username, password, user_type, ts_created, ts_update)
VALUES (1, 'admin', md5('admin'), 'innermember', now(), now());

INSERT INTO menus (id, parent_id, name, note, sort_type, mainview, table_comment, directions, ranking) VALUES
-- 部门分类 → 机构 → 一级部门 → 二级部门（登录的机构下拉框列出部门分类的子菜单）
(1, 0, '部门分类', 'L', 'sort', NULL, NULL, NULL, 1),
(2, 1, '演示机构', 'L', 'sort', NULL, NULL, NULL, 1),
(3, 2, '综合部', 'L', 'sort', NULL, NULL, NULL, 1),
(4, 3, '综合组', 'L', 'sort', NULL, NULL, NULL, 1),
-- 级别分类（OptionLevel 按这些名称过滤）
(5, 0, '级别分类', 'L', 'sort', NULL, NULL, NULL, 2),
(6, 5, '本机构', 'L', 'sort', NULL, NULL, NULL, 1),
(7, 5, '本部门', 'L', 'sort', NULL, NULL, NULL, 2),
(8, 5, '本站', 'L', 'sort', NULL, NULL, NULL, 3),
(9, 5, '本用户', 'L', 'sort', NULL, NULL, NULL, 4),
-- 角色分类：directions 为 "<DO>-<GZ>"
(10, 0, '角色分类', 'L', 'sort', NULL, NULL, NULL, 3),
(11, 10, '管理员', 'L', 'sort', NULL, NULL, '1-1', 1),
(12, 10, '员工', 'L', 'sort', NULL, NULL, '2-1', 2),
-- 重要级别分类、紧急级别分类（各至少一个子菜单）
(13, 0, '重要级别分类', 'L', 'sort', NULL, NULL, NULL, 4),
(14, 13, '重要', 'L', 'sort', NULL, NULL, NULL, 1),
(15, 13, '一般', 'L', 'sort', NULL, NULL, NULL, 2),
(16, 0, '紧急级别分类', 'L', 'sort', NULL, NULL, NULL, 5),
(17, 16, '紧急', 'L', 'sort', NULL, NULL, NULL, 1),
(18, 16, '普通', 'L', 'sort', NULL, NULL, NULL, 2),
-- 文档分类
(19, 0, '文档分类', 'L', 'sort', NULL, NULL, NULL, 6),
(20, 19, '规章制度', 'L', 'sort', NULL, NULL, NULL, 1),
-- 软件菜单分类 → 系统菜单（XiTongCaiDanView）→ 首页、系统管理 → 页面
(21, 0, '软件菜单分类', 'L', 'sort', NULL, NULL, NULL, 7),
(22, 21, '系统菜单', 'L', 'sort', 'XiTongCaiDanView', NULL, NULL, 1),
(23, 22, '首页', 'L', 'sort', NULL, NULL, NULL, 1),
(24, 23, '首页欢迎页', 'L', 'table', 'ShouYeHuanYingYeView', NULL, NULL, 1),
-- 发布管理：子菜单 通知 / 文档 的 directions 为首页图片文件名；菜单名与表注释相同时附件按它查找
(25, 23, '发布管理', 'L', 'sort', NULL, NULL, NULL, 2),
(26, 25, '通知', 'L', 'table', 'TongZhiView', '通知', 'tongzhi.png', 1),
(27, 25, '文档', 'L', 'table', 'WenDangView', '文档', 'wendang.png', 2),
(28, 23, '日常工作总览', 'L', 'table', 'RiChangGongZuoZongLanView', NULL, NULL, 3),
(29, 23, '工作计划', 'L', 'table', 'RiChangGongZuoJiHuaView', '工作计划', NULL, 4),
(30, 23, '日常工作派工单', 'L', 'table', 'RiChangGongZuoPaiGongDanView', '日常工作派工单', '日常工作计划', 5),
(31, 23, '任务计划台帐', 'L', 'table', 'TableTemplateView', '任务计划台帐', NULL, 6),
(32, 23, '实物台账', 'L', 'table', 'ShiWuTaiZhangView', '实物台账', NULL, 7),
(33, 23, '工作台账', 'L', 'table', 'GongZuoTaiZhangView', '工作台账', NULL, 8),
(34, 23, 'CJDX指标分析', 'L', 'table', 'CjdxZhiBiaoFenXiView', NULL, NULL, 9),
(35, 23, 'SMA指标分析', 'L', 'table', 'SmaZhiBiaoFenXiView', NULL, NULL, 10),
(36, 23, 'CJDX数据维护', 'L', 'table', 'CjdxShuJuWeiHuView', NULL, NULL, 11),
(37, 23, 'SMA数据维护', 'L', 'table', 'SmaShuJuWeiHuView', NULL, NULL, 12),
-- 搜索页、无效页：菜单树中不显示
(38, 23, '搜索页', 'L', 'table', 'SouSuoYeView', NULL, NULL, 13),
(39, 23, '无效页', 'L', 'table', 'WuXiaoYeView', NULL, NULL, 14),
(40, 22, '系统管理', 'L', 'sort', NULL, NULL, NULL, 2),
(41, 40, '维护用户', 'L', 'table', 'WeiHuYongHuView', NULL, NULL, 1),
(42, 40, '数据表编辑权限', 'L', 'table', 'ShuJuBiaoBianJiQuanXianView', NULL, NULL, 2),
(43, 40, '修改口令', 'L', 'table', 'XiuGaiKouLingView', NULL, NULL, 3),
-- 环节菜单：表单页面菜单的子菜单（无 sort_type、mainview），FormProcessor_Task* 的 setValidate 按名称逐个判断，
-- 没有它们表单只读（角色校验未通过）；不认识的名称会隐藏全部按钮。不挂 menus_role 即对所有用户开放
-- （FormProcessor.ValidateDuserRoleForItem），也不需授予：表单从菜单缓存取它们，不查 dusers_auth。
-- 通知（FormProcessor_TaskTongZhi）、工作计划（FormProcessor_TaskWorkplan）：草稿（S）时创建人可编辑
(44, 26, '发起人', 'L', NULL, NULL, NULL, NULL, 1),
(45, 29, '发起人', 'L', NULL, NULL, NULL, NULL, 1),
-- 日常工作派工单（FormProcessor_TaskWorkplanPaiGongDan）：S 发起人、L 完成负责人（办事人）、D 考评人
(46, 30, '发起人', 'L', NULL, NULL, NULL, NULL, 1),
(47, 30, '完成负责人', 'L', NULL, NULL, NULL, NULL, 2),
(48, 30, '考评人', 'L', NULL, NULL, NULL, NULL, 3),
-- 任务计划台帐（FormProcessor_TaskTableTemplate）：没有它填制部门、字段两个表格也不可用
(49, 31, '发起人', 'L', NULL, NULL, NULL, NULL, 1);

-- 使用说明（HelpDetailView）：按菜单树顺序列出系统菜单下的页面菜单（sort_type 'table'），只写有 menus_helps 行的，
-- 每个菜单取第一行；功能、操作方法、注意事项为空则不写该段。图片（menus_images）此处不提供。
INSERT INTO menus_helps (menu_id, gongneng, caozuofangfa, zhuyishixiang) VALUES
(26, '发布通知，提交后列在首页欢迎页的“通知”栏中。',
 '点“新增通知”，填写标题和内容后“保存”为草稿；草稿可继续修改或删除，确认无误后点“提交”。在列表中双击一条通知可打开查看。',
 '提交时自动编号（年份×1000 起），提交后不能再修改。标题、内容不能为空，否则不能提交。'),
(28, '列出本部门的日常工作计划和本人担任办事人的计划，可按全部、未完成、已完成筛选。',
 '点“新增计划”新建工作计划；双击一条计划打开它，再从侧边栏转到该计划的日常工作派工单。',
 '计划的全部派工单考评完成后，计划自动变为已完成。'),
(29, '编写日常工作计划：计划名称、计划目标、工作内容、重要级别、紧急级别、起止时间和办事人。',
 '填写后先“保存”，再点“办事人”添加承办人员，最后“提交”。',
 '计划创建人不能选为自己计划的办事人。提交后按每位办事人自动生成一张日常工作派工单，计划不能再修改。'),
(30, '按工作计划派给办事人的工作单，依次经过发起人、完成负责人、考评人三个环节。',
 '发起人填写计划目标、工作内容、考核标准后提交；完成负责人（办事人）填写办理进度汇报后提交；考评人填写考评意见、选择是否整改后提交。',
 '发起人、考评人须与计划同一部门且与计划创建人角色相同，完成负责人只能是本单的办事人。每个环节提交后，本环节栏目不能再修改。选择整改时自动生成一张“(整改)”派工单。'),
(31, '制定实物台账、工作台账的台账模板：表格名称、台账类型、填制部门和填制字段。',
 '点“新增台账模板”，填写表格名称，用“新增填制部门”“新增字段”添加表格行，“保存”后“提交”。',
 '提交后模板不能再修改。同一一级部门内已提交的表格名称不能重复，同一模板的字段名称、填制部门也不能重复。');

-- 固定 id 之后的自增值
DO $$
BEGIN
    PERFORM setval(pg_get_serial_sequence('softwares', 'software_id'), (SELECT max(software_id) FROM softwares));
    PERFORM setval(pg_get_serial_sequence('agency_basics', 'basic_id'), (SELECT max(basic_id) FROM agency_basics));
    PERFORM setval(pg_get_serial_sequence('test', 'id'), (SELECT max(id) FROM test));
    PERFORM setval(pg_get_serial_sequence('users', 'user_id'), (SELECT max(user_id) FROM users));
    PERFORM setval(pg_get_serial_sequence('menus', 'id'), (SELECT max(id) FROM menus));
END
$$;
