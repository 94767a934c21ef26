-- evdenexdesktop 的初始数据（在 evdenexdesktop.sql 之后载入）：一个部门用户，授予全部菜单。
-- 机构、部门、级别、角色与授权的菜单 id 是 seed-evdenexweb.sql 中 menus 的固定 id。

-- 部门用户（dusers，status='L'），口令存 MD5（CreateMD5.getMd5Hash：UTF-8 的 32 位小写十六进制）
-- 机构 2 演示机构，一级部门 3 综合部，二级部门 4 综合组，级别 6 本机构，角色 11 管理员
INSERT INTO dusers (duser_id, user_id, agency_id, division_id, department_id, level_id, role_id, dusername, dpassword, ts_created, ts_update, status)
VALUES (1, 1, 2, 3, 4, 6, 11, 'demo', md5('aaaaaa'), now(), now(), 'L');

-- 授予 seed-evdenexweb.sql 中的全部菜单（id 1..43）
INSERT INTO dusers_auth (duser_id, authority)
SELECT 1, id FROM generate_series(1, 43) AS id;

DO $$
BEGIN
    PERFORM setval(pg_get_serial_sequence('dusers', 'duser_id'), (SELECT max(duser_id) FROM dusers));
END
$$;
