-- evdenexdesktop 的初始数据（在 evdenexdesktop.sql 之后载入）：两个部门用户，demo 授予环节菜单以外的全部菜单，demo2 授予首页分支。
-- 机构、部门、级别、角色与授权的菜单 id 是 seed-evdenexweb.sql 中 menus 的固定 id。

-- 部门用户（dusers，status='L'），口令存 MD5（CreateMD5.getMd5Hash：UTF-8 的 32 位小写十六进制）
-- 机构 2 演示机构，一级部门 3 综合部，二级部门 4 综合组，级别 6 本机构，角色 11 管理员
INSERT INTO dusers (duser_id, user_id, agency_id, division_id, department_id, level_id, role_id, dusername, dpassword, ts_created, ts_update, status)
VALUES (1, 1, 2, 3, 4, 6, 11, 'demo', md5('aaaaaa'), now(), now(), 'L');

-- 第二个部门用户 demo2：与 demo 同机构、部门、级别，角色 12 员工；demo 的工作计划可选它为办事人
-- （TransactorWorkplanDetailViewModel.GetDusers 排除计划创建人，对 demo 的 管理员（1-1）接受同级或下一级 x-1 的角色）。
-- 派工单的考评人须与计划创建人同角色，员工不能考评自己办理的派工单，由 demo 考评。
INSERT INTO dusers (duser_id, user_id, agency_id, division_id, department_id, level_id, role_id, dusername, dpassword, ts_created, ts_update, status)
VALUES (2, 1, 2, 3, 4, 6, 12, 'demo2', md5('aaaaaa'), now(), now(), 'L');

-- 授予 seed-evdenexweb.sql 中的菜单 id 1..43（环节菜单 44..49 不必授予：表单不查 dusers_auth）
INSERT INTO dusers_auth (duser_id, authority)
SELECT 1, id FROM generate_series(1, 43) AS id;

-- demo2：首页（23）及其下的菜单（24..39），即 SetAuth 给管理员的首页分支；办事人在 日常工作总览 打开计划、在 日常工作派工单 办理
INSERT INTO dusers_auth (duser_id, authority)
SELECT 2, id FROM generate_series(23, 39) AS id;

DO $$
BEGIN
    PERFORM setval(pg_get_serial_sequence('dusers', 'duser_id'), (SELECT max(duser_id) FROM dusers));
END
$$;
