-- The few rows a new mall needs that the library has no set-up call for: the mall, a store, a
-- tender that earns points, the member-code prefix (the mall id, as VipCreate_WebService uses it) and
-- the card-expiry setting that registration reads.
DELETE FROM eb_mall WHERE eb_mallid = 'EX1';
DELETE FROM eb_store WHERE eb_storeid = 'EXS1';
DELETE FROM xf_tender WHERE xf_tenderid = 'EXCASH';
DELETE FROM xf_vipprefix WHERE eb_prefix = 'EX1';
DELETE FROM eb_params WHERE str_key = 'VIP_Expirydate';
INSERT INTO eb_mall (eb_mallid, eb_circleid, eb_name) VALUES ('EX1', 'EXC1', 'Example mall');
INSERT INTO eb_store (eb_storeid, eb_mallid, eb_name) VALUES ('EXS1', 'EX1', 'Example store');
INSERT INTO xf_tender (xf_tenderid, eb_isbonus, xf_issalesgift_ticket) VALUES ('EXCASH', '1', '0');
INSERT INTO xf_vipprefix (eb_prefix, eb_serialno) VALUES ('EX1', 1);
INSERT INTO eb_params (str_key, str_value) VALUES ('VIP_Expirydate', 'SameDay');
